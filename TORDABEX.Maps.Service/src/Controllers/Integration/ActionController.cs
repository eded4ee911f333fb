/*
 * Serves admin-only reads of recorded action events. Each event is returned as a DTO holding the
 * item id, action and time, sorted oldest first and optionally limited to events at or after a
 * given moment.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TORDABEX.Maps.Service.DTO.Integration;
using TORDABEX.Maps.Service.Data;

namespace TORDABEX.Maps.Service.Controllers.Integration;
[Authorize(Roles = "Admin")]
[ApiController]
[Route("api/Integration/[controller]")]
[ApiExplorerSettings(GroupName = "integration")]
public class ActionController : ControllerBase
{
  private readonly ILogger<ActionController> _logger;
  private readonly MapsContext _context;

  public ActionController(ILogger<ActionController> logger, MapsContext context)
  {
    _logger = logger;
    _context = context;
  }

  [HttpGet]
  public async Task<ActionResult<List<ActionEvent>>> GetAsync(
    [FromQuery] DateTime? fromDate = null
  )
  {
    List<ActionEvent> result = new();
    // The query starts from every event. The optional filter narrows it before ordering, so a
    // request without fromDate returns all events.
    IQueryable<Models.ActionEvent> query = _context.ActionEvents;
    if (fromDate.HasValue && fromDate.HasValue)
    {
      query = query.Where(x => x.ActionTime >= fromDate.Value);
    }
    result = await query
      .OrderBy(x => x.ActionTime)
      .Select(x => TransformModelToDTO(x))
      .ToListAsync();

    return Ok(result);
  }
  
  /// <summary>
  /// Copies only the three fields that the integration DTO exposes, leaving every other entity
  /// field out of the response.
  /// </summary>
  private static ActionEvent TransformModelToDTO(Models.ActionEvent actionevent)
  {
    return new()
    {
      ItemId = actionevent.ItemId,
      Action = actionevent.Action,
      ActionTime = actionevent.ActionTime
    };
  }

}
