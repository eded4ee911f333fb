/*
 * Admin-only REST endpoints list, read, create, replace and delete item types, copying only id,
 * name and description between the stored entity and the integration DTO. Unlike item writes, type
 * writes send no hub messages and touch no icons, and each one is a single SaveChangesAsync.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TORDABEX.Maps.Service.Controllers.Integration
{
    [Authorize(Roles = "Admin")]
    [ApiController]
    [Route("api/Integration/[controller]")]
    [ApiExplorerSettings(GroupName = "integration")]
    public class ItemTypeController : ControllerBase
    {
        private readonly ILogger<ItemTypeController> _logger;
        private readonly MapsContext _context;

        public ItemTypeController(ILogger<ItemTypeController> logger, MapsContext context)
        {
            _logger = logger;
            _context = context;
        }

        [HttpGet]
        public async Task<ActionResult<List<DTO.Integration.ItemType>>> GetAsync()
        {
            var itemTypes = new List<DTO.Integration.ItemType>();
			
			// TransformModelToDTO runs on the client in this final projection, after the type rows
			// are fetched.
			itemTypes = await _context.ItemTypes
				.Select(x => TransformModelToDTO(x))
				.ToListAsync();

			return Ok(itemTypes);
        }

        [HttpGet]
        [Route("{id}")]
        public async Task<ActionResult<DTO.Integration.ItemType>> GetByIdAsync(Guid id)
        {
            // FindAsync returns an already tracked entity without querying, so when PutAsync calls
            // this it gets the instance it has just saved.
            var itemType = await _context.ItemTypes.FindAsync(id);

            if (itemType == null)
            {
                return NotFound();
            }

            return Ok(TransformModelToDTO(itemType));
        }

        [ProducesResponseType(typeof(DTO.Integration.ItemType), StatusCodes.Status201Created)]
		[HttpPost]
        public async Task<IActionResult> PostAsync(DTO.Integration.ItemType item)
        {
            var newItemType = TransformDTOToModel(item);

            // Replaces any Id from the body, including the Guid.Empty that TransformDTOToModel
            // gives a missing one.
            newItemType.Id = Guid.NewGuid();
            _context.Add(newItemType);

            await _context.SaveChangesAsync();

			//Update dto with new item id

			item.Id = newItemType.Id;

			// Answers 201 with the posted DTO, now carrying the generated Id.
			return Created($"/{newItemType.Id}", item);
        }

        [HttpPut]
        [Route("{id}")]
        public async Task<ActionResult<DTO.Integration.ItemType>> PutAsync(Guid id, DTO.Integration.ItemType item)
        {
            var itemTypeToUpdate = await _context.ItemTypes.FindAsync(id);

            if (itemTypeToUpdate == null)
            {
                return NotFound();
            }
			
            // The route names the type; a missing or other Id in the body must not change the key.
            item.Id = id;
            // Name and description are copied as given, so a field left out of the body overwrites
            // the stored value with its default.
            itemTypeToUpdate = TransformDTOToModel(item, itemTypeToUpdate);

            _context.ItemTypes.Update(itemTypeToUpdate);

            await _context.SaveChangesAsync();

			return await GetByIdAsync(id);
        }

        [HttpDelete]
        [Route("{id}")]
        public async Task<IActionResult> DeleteAsync(Guid id)
        {
            var itemTypeToDelete = await _context.ItemTypes.FindAsync(id);
            if (itemTypeToDelete == null)
            {
                return NotFound();
            }

            _context.ItemTypes.Remove(itemTypeToDelete);

			await _context.SaveChangesAsync();

			return NoContent();
        }

		// Transformation functions

		private static DTO.Integration.ItemType TransformModelToDTO(ItemType itemType)
		{
			return new DTO.Integration.ItemType
			{
				Id = itemType.Id,
				Name = itemType.Name,
				Description = itemType.Description
			};
		}

		/// <summary>
		/// When fromItemType is null a new entity is filled; otherwise the passed one is changed in
		/// place and returned, so PutAsync keeps working on the entity EF Core already tracks.
		/// </summary>
		private static ItemType TransformDTOToModel(DTO.Integration.ItemType itemType, ItemType? fromItemType = null)
		{
			if (fromItemType == null)
			{
				fromItemType = new ItemType();
			}

			fromItemType.Id = itemType.Id.HasValue ? itemType.Id.Value : Guid.Empty;
			fromItemType.Name = itemType.Name;
			fromItemType.Description = itemType.Description;

			return fromItemType;
		}
	}
}
