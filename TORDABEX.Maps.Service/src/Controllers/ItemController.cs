/*
 * Serves read-only lists of map items, item types and icons from the MapsContext database to
 * authenticated callers. Each GET action builds an EF Core query over one table, passes every row
 * through the matching overload of the static TransformModelToDTO methods, and returns the whole
 * list with 200 OK. The item query also loads each item's type and that type's menu items, so the
 * item projection can copy them. No filtering or paging is applied.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.DTO;

using Microsoft.EntityFrameworkCore;

using DTO = TORDABEX.Maps.Service.DTO;

namespace TORDABEX.Maps.Service.Controllers
{
    /// <summary>
    /// No policy or roles are named, so any authenticated caller may use every action here.
    /// </summary>
    [Authorize]
    [ApiController]
    [ApiExplorerSettings(GroupName = "viewer")]
    [Route("api/[controller]")]
    public class ItemController : ControllerBase
    {
        private readonly ILogger<ItemController> _logger;
        private readonly MapsContext _context;

        public ItemController(ILogger<ItemController> logger, MapsContext context)
        {
            _logger = logger;
            _context = context;
        }

        [HttpGet]
        public async Task<ActionResult<List<DTO.Item>>> GetAsync()
        {
            List<DTO.Item> result = new();

            // Loading Type and then its Menuitems gives TransformModelToDTO(Models.Item) the data
            // it reads; that method dereferences item.Type without a null check.
            var query = _context.Items
                .Include(x => x.Type)
                    .ThenInclude(x => x.Menuitems);

            // TransformModelToDTO is a local C# method that EF Core cannot turn into SQL, so it
            // runs on the client over each materialized row in this final projection.
            var items = await query.Select(x => TransformModelToDTO(x))
                .ToListAsync();

            // Replaces the empty list created above; an empty table yields an empty list with 200,
            // not 404.
            result = items;

            return Ok(result);
        }

        [HttpGet]
        [Route("Types")]
        public async Task<ActionResult<List<DTO.ItemType>>> GetTypesAsync()
        {
            List<DTO.ItemType> result = new();

            var query = _context.ItemTypes;

            var types = await query.Select(x => TransformModelToDTO(x))
                .ToListAsync();

            result = types;

            return Ok(result);
        }

        [HttpGet]
        [Route("Icons")]
        public async Task<ActionResult<List<DTO.ItemType>>> GetIconsAsync()
        {
            List<DTO.ItemIcon> result = new();

            var query = _context.Icons;

            var icons = await query.Select(x => TransformModelToDTO(x))
                .ToListAsync();

            result = icons;

            return Ok(result);
        }

        /// <summary>
        /// Copies Id, Data and Hash unchanged, with no decoding or recomputing of the hash.
        /// </summary>
        private static DTO.ItemIcon TransformModelToDTO(Models.Icon icon)
        {
            DTO.ItemIcon result = new()
            {
                Id = icon.Id,
                Data = icon.Data,
                Hash = icon.Hash,
            };

            return result;
        }

        private static DTO.ItemType TransformModelToDTO(Models.ItemType itemType)
        {
            DTO.ItemType result = new()
            {
                Id = itemType.Id,
                Name = itemType.Name,
                Description = itemType.Description,
            };

            return result;
        }

        /// <summary>
        /// Menu items come from the item's type, not from the item itself. Two items of a type that
        /// has 3 menu items each get the same 3 entries.
        /// </summary>
        private static DTO.Item TransformModelToDTO(Models.Item item)
        {
            DTO.Item result = new()
            {
                Id = item.Id,
                TypeId = item.TypeId,
                Name = item.Name,
                Description = item.Description,
                IconId = item.IconId,
                Status = item.Status,
                PreviewURL = item.PreviewURL,
                InAlarm = item.InAlarm,
                Menuitems = new()
            };

            if (item.Type.Menuitems != null)
            {
                foreach (var menuitem in item.Type.Menuitems)
                {
                    result.Menuitems.Add(TransformModelToDTO(menuitem));
                }
            }

            return result;
        }

        private static DTO.Menuitem TransformModelToDTO(Models.Menuitem menuitem)
        {
            DTO.Menuitem result = new()
            {
                Id = menuitem.Id,
                Name = menuitem.Name,
                Action = menuitem.Action
            };

            return result;
        }
    }
}
