/*
 * Exposes admin-only reads and writes of the alarm statuses attached to each item type, mapping
 * entity lists to DTOs that carry name, priority and color. Reads project straight from the
 * database. Writes load the item type with its status list, reconcile it against the incoming list
 * by name through UpdateItemTypeAlarmStatus, then save. The bulk PUT saves once after every item
 * type is reconciled, and the single PUT re-reads the saved record through GetByIdAsync to build
 * its response.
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
public class AlarmStatusController : ControllerBase
{
  private readonly ILogger<AlarmStatusController> _logger;
  private readonly MapsContext _context;

  public AlarmStatusController(ILogger<AlarmStatusController> logger, MapsContext context)
  {
    _logger = logger;
    _context = context;
  }

  // GET: api/Integration/AlarmStatus
  [HttpGet]
  public async Task<ActionResult<List<ItemTypeAlarmStatus>>> GetAsync()
  {
    List<ItemTypeAlarmStatus> result = new()
    { };
    // Each item type becomes one DTO whose status list holds only the name, priority and color of
    // each status.
    result = await _context.ItemTypes
      .Include(x => x.StatusList)
        .Select(x => new ItemTypeAlarmStatus()
        {
          ItemTypeId = x.Id,
          ItemType = x.Name,
          StatusList = x.StatusList.Select(
            x => new AlarmStatus()
            {
              Name = x.Name,
              Priority = x.Priority,
              Color = x.Color
            }
          )
        })

      .ToListAsync();
    return Ok(result);
  }

  // GET: api/Integration/AlarmStatus/5
  [HttpGet("{id}")]
  public async Task<ActionResult<ItemTypeAlarmStatus>> GetByIdAsync(Guid id)
  {
    // Filters on the projected ItemTypeId, so an unknown id yields null and leads to the 404
    // below.
    var itemTypeAlarmStatus = await _context.ItemTypes
      .Include(x => x.StatusList)
      .Select(x => new ItemTypeAlarmStatus()
      {
        ItemTypeId = x.Id,
        ItemType = x.Name,
        StatusList = x.StatusList.Select(
          x => new AlarmStatus()
          {
            Name = x.Name,
            Priority = x.Priority,
            Color = x.Color
          }
        )
      })
      .FirstOrDefaultAsync(x => x.ItemTypeId == id);

    if (itemTypeAlarmStatus == null)
    {
      return NotFound();
    }

    return Ok(itemTypeAlarmStatus);
  }

  // PUT: api/Integration/AlarmStatus
  [HttpPut]
  public async Task<ActionResult<IEnumerable<ItemTypeAlarmStatus>>> PutListAsync(IEnumerable<ItemTypeAlarmStatus> itemTypeAlarmStatusList)
  {
    // Item types are looked up and reconciled one at a time. A missing id returns 404 with that id
    // before SaveChangesAsync runs, so changes tracked for earlier entries are not saved by this
    // request.
    foreach (var itemTypeAlarmStatus in itemTypeAlarmStatusList)
    {

      var itemTypeToUpdate = await _context.ItemTypes
        .Include(x => x.StatusList)
        .FirstOrDefaultAsync(x => x.Id == itemTypeAlarmStatus.ItemTypeId);
      if (itemTypeToUpdate == null)
      {
        return NotFound(itemTypeAlarmStatus.ItemTypeId);
      }
      UpdateItemTypeAlarmStatus(itemTypeToUpdate, itemTypeAlarmStatus);
    }
    // A single save commits all reconciled item types together.
    await _context.SaveChangesAsync();
    return Ok(itemTypeAlarmStatusList);
  }

  // PUT: api/Integration/AlarmStatus/5
  [HttpPut("{id}")]
  public async Task<ActionResult<ItemTypeAlarmStatus>> PutAsync(Guid id, ItemTypeAlarmStatus itemTypeAlarmStatus)
  {

    // The route id decides which item type is updated; the ItemTypeId in the body is not
    // consulted.
    var itemTypeToUpdate = await _context.ItemTypes
      .Include(x => x.StatusList)
      .FirstOrDefaultAsync(x => x.Id == id);
    if (itemTypeToUpdate == null)
    {
      return NotFound();
    }
    UpdateItemTypeAlarmStatus(itemTypeToUpdate, itemTypeAlarmStatus);
    await _context.SaveChangesAsync();
    // Builds the response from a fresh read, so it shows stored values rather than echoing the
    // request body.
    return await GetByIdAsync(id);
  }


  /// <summary>
  /// Reconciles by name. For example, stored {A,B} and incoming {B,C} copies B's priority and
  /// color, deletes A, and creates C with a new Guid. Nothing is saved here, so the caller must
  /// call SaveChangesAsync afterwards.
  /// </summary>
  private void UpdateItemTypeAlarmStatus(Models.ItemType itemTypeAlarmStatusToUpdate, ItemTypeAlarmStatus itemTypeAlarmStatus)
  {
    // Get list of all current AlarmStatus
    List<Models.AlarmStatus> allOldStatusInList = itemTypeAlarmStatusToUpdate.StatusList.ToList();
    // Looping over the copy lets the loop remove entries from StatusList without changing the
    // collection being enumerated.
    foreach (var oldStatus in allOldStatusInList)
    {
      // Not based on Id but on Name
      var current = itemTypeAlarmStatus.StatusList.FirstOrDefault(x => x.Name == oldStatus.Name);
      // If the incoming list holds the same name more than once, the first match supplies the
      // values.
      if (current != null)
      {
        oldStatus.Priority = current.Priority;
        oldStatus.Color = current.Color;
      }
      else
      {
        // Unlink old
        itemTypeAlarmStatusToUpdate.StatusList.Remove(oldStatus);
        // Remove
        _context.AlarmStatus.Remove(oldStatus);
      }
    }

    //Look for new status
    foreach (var newStatus in itemTypeAlarmStatus.StatusList)
    {
      // Compared against the snapshot taken before removals, so a name already stored is never
      // added again. Repeated new names in the incoming list are each added.
      if (!allOldStatusInList.Any(x => x.Name == newStatus.Name))
      {
        var newEntry = new Models.AlarmStatus()
        {
          Id = Guid.NewGuid(),
          Name = newStatus.Name,
          Priority = newStatus.Priority,
          Color = newStatus.Color
        };
        //Link new
        itemTypeAlarmStatusToUpdate.StatusList.Add(newEntry);
        //Add
        _context.AlarmStatus.Add(newEntry);
      }
    }
    // Finally update the parent
    _context.ItemTypes.Update(itemTypeAlarmStatusToUpdate);
  }
}
