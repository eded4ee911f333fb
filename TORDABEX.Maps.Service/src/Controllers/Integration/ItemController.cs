/*
 * Admin-only REST endpoints list, read, create, replace and delete map items, convert between the
 * stored item entity and the integration DTO, and list the maps that contain an item. Icons are
 * stored once per distinct data string: GetOrCreateIcon looks one up by the hex MD5 of its data
 * and adds a row only when none matches, so items with identical icon data share one row. Each
 * write saves the item, deletes icons no item references, broadcasts the change to every
 * RefreshHub client and passes the item id to AlarmsHelper.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;

using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Hubs;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Item = TORDABEX.Maps.Service.DTO.Integration.Item;
using Map = TORDABEX.Maps.Service.DTO.Integration.Map;

namespace TORDABEX.Maps.Service.Controllers.Integration
{
    [Authorize(Roles = "Admin")]
    [ApiController]
    [Route("api/Integration/[controller]")]
    [ApiExplorerSettings(GroupName = "integration")]
    public class ItemController : ControllerBase
    {
        private readonly ILogger<ItemController> _logger;
        private readonly MapsContext _context;
        /// <summary>
        /// Used after each write to push NewItem, UpdateItem or RemoveItem to all connected
        /// clients, and passed on to AlarmsHelper.
        /// </summary>
        private IHubContext<RefreshHub> _hubContext;

        public ItemController(ILogger<ItemController> logger, MapsContext context, IHubContext<RefreshHub> hubContext)
        {
            _logger = logger;
            _context = context;
            _hubContext = hubContext;
        }

        [HttpGet]
        [Route("Summary")]
        public async Task<ActionResult<List<DTO.Integration.ItemSummary>>> GetSummaryAsync()
        {
            var items = new List<DTO.Integration.ItemSummary>();
			
			// Only the summary columns are projected in the query, so icon data is never loaded; a
			// null InAlarm becomes false.
			items = await _context.Items
				.Select(x => new DTO.Integration.ItemSummary
				{
					Id = x.Id,
					TypeId = x.TypeId,
					ExternalId = x.ExternalId,
					Name = x.Name,
					Status = x.Status,
					PreviewURL = x.PreviewURL,
					InAlarm = (x.InAlarm == true)
				})
				.ToListAsync();

			return Ok(items);
        }

        [HttpGet]
        public async Task<ActionResult<List<Item>>> GetAsync()
        {
            var items = new List<Item>();
			
			// The icon is included so TransformModelToDTO can copy its data; EF Core runs that
			// static method on the client in this final projection.
			items = await _context.Items
				.Include(x => x.Icon)
				.Select(x => TransformModelToDTO(x))
				.ToListAsync();

			return Ok(items);
        }

		[HttpGet]
		[Route("{id}")]
		public async Task<ActionResult<Item>> GetByIdAsync(Guid id)
		{
            var item = await _context.Items
				.Include(x => x.Icon)
                .FirstOrDefaultAsync(x => x.Id == id);

            if (item == null)
            {
                return NotFound();
            }

            return Ok(TransformModelToDTO(item));
        }

		[HttpGet]
		[Route("{id}/Map")]
		public async Task<ActionResult<List<Map>>> GetMapByIdAsync(Guid id)
		{
            // Returns each map with at least one placement of this item, carrying only id, name
            // and description; an item on no map gives an empty list.
            var mapList = await _context.Maps
				.Where(x => x.Items.Any(y => y.ItemId == id))
				.Select(x => new Map
				{
					Id = x.Id,
					Name = x.Name,
					Description = x.Description
				})
				.ToListAsync();

            if (mapList == null)
            {
                return NotFound();
            }

            return Ok(mapList);
        }

        [ProducesResponseType(typeof(Item), StatusCodes.Status201Created)]
        [HttpPost]
        public async Task<IActionResult> PostAsync(Item item)
        {
            // The icon is only staged in the context here and is written by the next
            // SaveChangesAsync together with the item.
            var icon = await GetOrCreateIcon(item.Icon);

            var newItem = TransformDTOToModel(item, icon);

            // Replaces any Id from the body, or the Guid.Empty that TransformDTOToModel gives a
            // missing one, so the client cannot choose the key.
            newItem.Id = Guid.NewGuid();
            _context.Add(newItem);
            // Saving first makes the new icon a referenced row before the orphan sweep runs.
            await _context.SaveChangesAsync();

			// Remove unreferenced icons
			await RemoveUnreferencedIcons();

			await _context.SaveChangesAsync();

			//Update dto with new item id

			item.Id = newItem.Id;

            // Send hub message
			_hubContext.Clients.All.SendAsync("NewItem", item.Id, new
			{
				newItem.Id,
				newItem.TypeId,
				newItem.Name,
				newItem.Description,
				Icon = new
				{
					Id = newItem.Icon.Id,
					Data = newItem.Icon.Data,
					Hash = newItem.Icon.Hash
				},
				newItem.Status,
				newItem.PreviewURL,
				newItem.InAlarm
			});

			// Update item alarm status
			await TORDABEX.Maps.Service.Helper.AlarmsHelper.UpdateAlarmStateAsync(_context, _hubContext, newItem.Id, false);

			// The body is the posted DTO with its Id filled in, not a re-read of the stored row.
			return Created($"/{newItem.Id}", item);
        }

        [HttpPut]
        [Route("{id}")]
        public async Task<ActionResult<Item>> PutAsync(Guid id, Item item)
        {
            var itemToUpdate = await _context.Items
				.Include(x => x.Icon)
				.FirstOrDefaultAsync(x => x.Id == id);

            if (itemToUpdate == null)
            {
                return NotFound();
            }

            var icon = await GetOrCreateIcon(item.Icon);

            // The route names the item; a missing or other Id in the body must not change the key.
            item.Id = id;
            // Every mapped field of the tracked entity is overwritten from the body, so an omitted
            // field replaces the stored value instead of keeping it.
            itemToUpdate = TransformDTOToModel(item, icon, itemToUpdate);

            _context.Items.Update(itemToUpdate);

            // This save must come before the sweep: once the item points at its new icon, the old
            // one has no references and is deleted; swept earlier, the old icon would still count
            // as used.
            await _context.SaveChangesAsync();

			// Remove unreferenced icons
			await RemoveUnreferencedIcons();

			await _context.SaveChangesAsync();

			// Send hub message
			_hubContext.Clients.All.SendAsync("UpdateItem", item.Id, new
			{
				itemToUpdate.Name,
				itemToUpdate.Description,
				Icon = new
				{
					Id = itemToUpdate.Icon.Id,
					Data = itemToUpdate.Icon.Data,
					Hash = itemToUpdate.Icon.Hash
				},
				itemToUpdate.Status,
				itemToUpdate.PreviewURL,
				itemToUpdate.InAlarm
            });

			// Update item alarm status
			await TORDABEX.Maps.Service.Helper.AlarmsHelper.UpdateAlarmStateAsync(_context, _hubContext, itemToUpdate.Id, false);

			// Re-reads the item with its icon so the response has the same shape as GetByIdAsync.
			return await GetByIdAsync(id);
        }

        [HttpDelete]
        [Route("{id}")]
        public async Task<IActionResult> DeleteAsync(Guid id)
        {
            var itemToDelete = await _context.Items.FindAsync(id);
            if (itemToDelete == null)
            {
                return NotFound();
            }

            // Update item alarm status
            await TORDABEX.Maps.Service.Helper.AlarmsHelper.UpdateAlarmStateAsync(_context, _hubContext, id, true);

            // The alarm update above runs while the item row still exists; the icon sweep after
            // the delete removes the item's icon if no other item uses it.
            _context.Items.Remove(itemToDelete);

            await _context.SaveChangesAsync();

			// Remove unreferenced icons
			await RemoveUnreferencedIcons();

			await _context.SaveChangesAsync();

			// Send hub message
			_hubContext.Clients.All.SendAsync("RemoveItem", id);

			return NoContent();
        }

        // Get or create icon from database

        private async Task<Models.Icon> GetOrCreateIcon(string? data)
        {
			// An item without icon data gets the empty icon.
			data ??= string.Empty;
			// Is the icon already in the database?
			var icon = await _context.Icons.FirstOrDefaultAsync(x => x.Hash == MD5(data));

            // A stored icon with the same hash is reused; otherwise a new row with a fresh id is
            // staged.
            if (icon == null)
            {
                // Create a new icon
				icon = new Models.Icon
				{
					Id = Guid.NewGuid(),
					Data = data,
					Hash = MD5(data)
				};
				_context.Icons.Add(icon);
            }

            return icon;
        }

		// Remove orphan icons

		private async Task<int> RemoveUnreferencedIcons()
		{
			// Remove unreferenced icons
			return await _context.Icons
				.Include(x => x.Items)
				.Where(x => x.Items.Count == 0)
				.ExecuteDeleteAsync();
		}

		// Transformation functions

		private static Item TransformModelToDTO(Models.Item item)
		{
			return new Item
			{
				Id = item.Id,
				TypeId = item.TypeId,
				ExternalId = item.ExternalId,
				Name = item.Name,
				Description = item.Description,
				Icon = item.Icon?.Data,
				Status = item.Status,
				PreviewURL = item.PreviewURL,
				InAlarm = item.InAlarm,
				AlarmStatus = item.AlarmStatus
			};
		}

		/// <summary>
		/// Fills a new entity when fromItem is null, otherwise changes the given one in place; a
		/// missing DTO Id gives Guid.Empty, which both callers set beforehand or overwrite, and a
		/// null InAlarm becomes false.
		/// </summary>
		private static Models.Item TransformDTOToModel(Item item, Models.Icon icon, Models.Item fromItem = null)
		{
			if (fromItem == null)
			{
				fromItem = new Models.Item();
			}

			fromItem.Id = item.Id.HasValue ? item.Id.Value : Guid.Empty;
			fromItem.TypeId = item.TypeId;
			fromItem.ExternalId = item.ExternalId;
			fromItem.Name = item.Name;
			fromItem.Description = item.Description;
			fromItem.Icon = icon;
			fromItem.Status = item.Status;
			fromItem.PreviewURL = item.PreviewURL;
			fromItem.InAlarm = item.InAlarm == true;
			fromItem.AlarmStatus = item.AlarmStatus;

			return fromItem;
		}

		/// <summary>
		/// Encodes the input as ASCII, hashes it and returns the 16-byte digest as 32 uppercase hex
		/// characters, the form stored in Icon.Hash and compared in GetOrCreateIcon.
		/// </summary>
		public static string MD5(string input)
		{
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
			{
				byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
				byte[] hashBytes = md5.ComputeHash(inputBytes);

				return Convert.ToHexString(hashBytes);
			}
		}
	}
}
