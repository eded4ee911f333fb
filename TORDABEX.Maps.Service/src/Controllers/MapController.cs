/*
 * Serves the map REST API: it reads maps as a flat list, singly or as a name-sorted tree, and lets
 * Admin-role callers create, update and delete maps and upload background images. Reads load maps
 * with their items and GeoJSON shapes from MapsContext and map them to DTOs through
 * TransformModelToDTO. Updates go the other way through the TransformDTOToModel overloads, which
 * reuse tracked entities found by id or add new ones to the context. After an update,
 * AlarmsHelper.UpdateMap is called with the SignalR hub context, and the fresh state is returned
 * by calling GetByIdAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Hubs;
using DTO = TORDABEX.Maps.Service.DTO;
using TORDABEX.Maps.Service.Helper;
using TORDABEX.Maps.Service.Models;
using SkiaSharp;
using Model = TORDABEX.Maps.Service.Models;

namespace TORDABEX.Maps.Service.Controllers 
{
    [Authorize]
    [ApiController]
    [ApiExplorerSettings(GroupName = "viewer")]
    [Route("api/[controller]")]
    public class MapController : ControllerBase 
    {
        private readonly ILogger<MapController> _logger;
        private readonly MapsContext _context;
        /// <summary>
        /// Used only when a map is updated, passed to AlarmsHelper.UpdateMap so that alarm changes
        /// can be pushed over RefreshHub.
        /// </summary>
        private IHubContext<RefreshHub> _hubContext;
        private readonly IWebHostEnvironment _appEnvironment;
        
        public MapController(ILogger<MapController> logger, MapsContext context,
            IHubContext<RefreshHub> hubContext, IWebHostEnvironment appEnvironment)
        {
            _logger = logger;
            _context = context;
            _hubContext = hubContext;
            _appEnvironment = appEnvironment;
        }
    
        /// <summary>
        /// Builds a forest from each map's direct submap ids. A map is a root when no other map
        /// lists it as a submap. For example, if A lists B and B lists C, only A is a root, giving
        /// A &gt; B &gt; C. Roots and each level of children are sorted by name.
        /// </summary>
        [HttpGet("Tree")]
        public async Task<ActionResult<List<DTO.MapTreeItem>>> GetTreeAsync()
        {
            List<DTO.MapTreeItem> vm = new List<DTO.MapTreeItem>();
            // Projects only the fields the tree needs and keys them by id, so CreateMapTree can
            // look up children without further queries.
            Dictionary<Guid, MapTreeItem> query = _context.Maps
                .Select(x => new MapTreeItem
                {
                    Id = x.Id,
                    Name = x.Name,
                    AlarmColor = x.AlarmColor,
                    Submaps = x.Submaps.Select(y => y.Id)
                }).AsEnumerable().ToDictionary(x => x.Id, x => x);
            IEnumerable<Guid> submapIds = query.SelectMany(x => x.Value.Submaps);
            foreach(MapTreeItem root in query.Values.Where(x => !submapIds.Contains(x.Id)))
            {
                vm.Add(CreateMapTree(query, root));
            }
            return Ok(vm.OrderBy(x => x.Name));
        }
        
        [HttpGet]
        public async Task<ActionResult<List<DTO.Map>>> GetAsync()
        {
            List<DTO.Map> maps = new List<DTO.Map>();
            // The conversion runs on the entities as they are materialised, so the included Items,
            // Item and GeoJSON navigations must be loaded for TransformModelToDTO to read them.
            var query = _context.Maps.Include(x => x.Items)
                .ThenInclude(x => x.Item)
                .Include(x => x.GeoJSON)
                .Select(x => TransformModelToDTO(x));
            maps = (await query.ToListAsync());
            return Ok(maps);
        }  

        [HttpGet("{id}")]
        public async Task<ActionResult<DTO.Map>> GetByIdAsync(Guid id)
        {
            Model.Map? model = await _context.Maps
                .Include(x => x.Items)
                .ThenInclude(x => x.Item)
                .Include(x => x.GeoJSON)
                .FirstOrDefaultAsync(x => x.Id == id);
            if(model == null)
            {
                return NotFound();
            }
            return Ok(TransformModelToDTO(model));            
        }

        /// <summary>
        /// Creates an empty map with the default blank background at 827x601 and an optional
        /// parent. It answers 201 with the request DTO, with its Id set to the new key.
        /// </summary>
        [Authorize(Roles = "Admin")]
        [HttpPost]
        [ProducesResponseType(typeof(DTO.NewMap), 201)]
        public async Task<IActionResult> PostAsync(DTO.NewMap map)
        {
            Model.Map newMap = new Model.Map 
            {
                Id = Guid.NewGuid(),
                Name = map.Name,
                Description = map.Description,
                Background = "img/blanco.png",
                Width = 827,
                Height = 601
            };
            if (map.Parent != null)
            {
                newMap.ParentId = map.Parent;
            }
            _context.Add(newMap);
            await _context.SaveChangesAsync();
            map.Id = newMap.Id;
            return Created($"/{newMap.Id}", map);
        }
        
        /// <summary>
        /// The id in the route overrides any Id in the body. Items and GeoJSON are included so that
        /// the replacement lists in TransformDTOToModel start from the tracked entities.
        /// </summary>
        [Authorize(Roles = "Admin")]
        [HttpPut("{id}")]
        public async Task<ActionResult<DTO.Map>> PutAsync(Guid id, DTO.Map map)
        {
            Model.Map? mapToUpdate = await _context.Maps
                .Include(x => x.Items)
                .Include(x => x.GeoJSON)
                .FirstOrDefaultAsync(x => x.Id == id);
            if(mapToUpdate == null)
            {
                return NotFound();
            }
            map.Id = id;
            mapToUpdate = TransformDTOToModel(map, mapToUpdate);
            _context.Maps.Update(mapToUpdate);
            await _context.SaveChangesAsync();
            //Update Alarms
            await AlarmsHelper.UpdateMap(_context, _hubContext, mapToUpdate);

            // Re-reads the map with Item navigations included, so the response reflects the saved
            // state rather than the incoming DTO.
            return await GetByIdAsync(id);
        }
             
        [Authorize(Roles = "Admin")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteAsync(Guid id)
        {
            // Child maps are moved up one level before the delete. If A is the parent of B and B
            // the parent of C, deleting B makes A the parent of C. Deleting a root leaves its
            // children with a null ParentId, which makes them roots.
            var mapToDelete = await _context.Maps.FindAsync(id);
            if(mapToDelete == null)
            {
                return NotFound();
            }
            List<Model.Map> submaps = await _context.Maps.Where(x => x.ParentId == id).ToListAsync();
            foreach (var map in submaps)
            {
                map.ParentId = mapToDelete.ParentId;                
            }
	    
            _context.Maps.UpdateRange(submaps);
            _context.Maps.Remove(mapToDelete);
            await _context.SaveChangesAsync();            
            return NoContent();
        }

        /// <summary>
        /// Recursively copies a tree node and its children. Submap ids that are not in the
        /// dictionary are skipped.
        /// </summary>
        private DTO.MapTreeItem CreateMapTree(Dictionary<Guid, MapTreeItem> query, MapTreeItem value)
        {
            DTO.MapTreeItem vm = new DTO.MapTreeItem
            {
                Id = value.Id,
                Name = value.Name,
                AlarmColor = value.AlarmColor,
                Submaps = new List<DTO.MapTreeItem>()
            };
            foreach(Guid id in value.Submaps)
            {
                if (query.ContainsKey(id))
                {
                    vm.Submaps.Add(CreateMapTree(query, query[id]));
                }
            }
            vm.Submaps = vm.Submaps.OrderBy(x => x.Name).ToList();
            return vm;
        }

        /// <summary>
        /// Stores the upload as wwwroot/img/map/{id}{extension}. The file is kept only if SkiaSharp
        /// can decode it and the map exists, and the map's size is then taken from the image's
        /// pixel dimensions.
        /// </summary>
        [Authorize(Roles = "Admin")]
        [HttpPost("{id}/background")]
        public async Task<IActionResult> ChangeBackground(Guid id, IFormFile file)
        {
            bool error = false;
            if(file.Length > 0)
            {
                string? extension;
                if (FileValidation.IsFileValid(file, out extension))
                {
                    string filePath = $"{_appEnvironment.WebRootPath}/img/map/{id}{extension}";
                    //Delete old Background
                    string hash = string.Empty;
                    DirectoryInfo dir = new DirectoryInfo(_appEnvironment.WebRootPath + "/img/map/");
                    // Deletes files for this id with any extension, so that a new upload with a
                    // different extension leaves no earlier background behind.
                    foreach (var match in dir.EnumerateFiles($"{id}.*"))
                    {
                        match.Delete();
                    }
                    using (var stream = System.IO.File.Create(filePath))
                    {
                        await file.CopyToAsync(stream);
                        // Rewinds the written stream so that the SHA-256 hash covers the whole
                        // file just copied.
                        stream.Position = 0;
                        using var sha = SHA256.Create();
                        hash = Convert.ToBase64String(sha.ComputeHash(stream));
                    }

                    // validate if the file is a image and change the background and size in model
                    using (var image = SKBitmap.Decode(filePath))
                    {
                        if (image != null)
                        {
                            var map = await _context.Maps.FindAsync(id);
                            if (map != null)
                            {
                                // The hash is added as a ?v= query value, so the URL changes
                                // whenever the content changes, and cached copies of an earlier
                                // image are not reused.
                                map.Background = $"img/map/{id}{extension}?v={hash}";
                                map.Width = image.Width;
                                map.Height = image.Height;
                                _context.Maps.Update(map);
                                await _context.SaveChangesAsync();
                            }
                            else
                            {
                                error = true;
                            }
                        }
                        else
                        {
                            error = true;
                        }
                    }
                    // If the file is not a decodable image or the map does not exist, the stored
                    // file is removed and the response is 404.
                    if (error == true)
                    {
                        System.IO.File.Delete(filePath);
                        return NotFound();                        
                    }
                }     
            }
            return NoContent();
        }

        #region Private methods

        /// <summary>
        /// Flattens each item to its Item id. This needs the Item navigation loaded, as the read
        /// queries do with ThenInclude. A null collection becomes an empty list.
        /// </summary>
        private static DTO.Map TransformModelToDTO(Model.Map map)
        {
            DTO.Map fromMap = new DTO.Map
            {
                Id = map.Id,
                Name = map.Name,
                Description = map.Description,
                Background = map.Background,
                Width = map.Width,
                Height = map.Height,
            };

            fromMap.Items = new List<DTO.MapItem>();
            if(map.Items != null)
            {
                foreach(var item in map.Items)
                {
                fromMap.Items.Add(new DTO.MapItem()
                    {
                        Id = item.Id,
                        Item = item.Item.Id,
                        PositionX = item.PositionX,
                        PositionY = item.PositionY,
                    });
                }
            }
            fromMap.GeoJSON = new List<DTO.GeoJSON>();
            if(map.GeoJSON != null)
            {
                foreach(var geoJson in map.GeoJSON)
                {
                    fromMap.GeoJSON.Add(new DTO.GeoJSON()
                    {
                        Id = geoJson.Id,
                        Type = geoJson.Type,
                        Drawing = geoJson.Drawing,
                        Data = geoJson.Data
                    });
                }
            }
            return fromMap;
        }

        /// <summary>
        /// Replaces the Items and GeoJSON collections with entries built from the DTO. Entries
        /// whose id matches a stored row update that row; the rest are created by the overloads
        /// below.
        /// </summary>
        private Model.Map TransformDTOToModel(DTO.Map map, Model.Map? fromMap = null)
        {
            if (fromMap == null)
            {
                fromMap = new Model.Map();
            }
            
            fromMap.Id = map.Id;
            fromMap.Name = map.Name;
            fromMap.Description = map.Description;
            
            fromMap.Items = new List<MapItem>();
            foreach (var item in map.Items)
            {
                fromMap.Items.Add(TransformDTOToModel(item,_context.Set<MapItem>().FirstOrDefault(x => x.Id == item.Id)));
            }
            fromMap.GeoJSON = new List<GeoJSON>();
            foreach (var data in map.GeoJSON)
            {
                fromMap.GeoJSON.Add(TransformDTOToModel(data, _context.Set<GeoJSON>().FirstOrDefault(x => x.Id == data.Id)));
            }
            return fromMap;
        }

        /// <summary>
        /// When no stored item matches, a new entity with a fresh Guid is added to the context, so
        /// the id sent in the DTO is not used.
        /// </summary>
        private MapItem TransformDTOToModel(DTO.MapItem mapItem, MapItem? fromMapItem = null)
        {
            if (fromMapItem == null)
            {
                fromMapItem = new MapItem();
                fromMapItem.Id = Guid.NewGuid();
                _context.Add(fromMapItem);
            }
            fromMapItem.ItemId = mapItem.Item;
            fromMapItem.PositionX = mapItem.PositionX;
            fromMapItem.PositionY = mapItem.PositionY;
            return fromMapItem;
        }

        /// <summary>
        /// Follows the same rule as the item overload: a GeoJSON with no matching stored row gets a
        /// fresh Guid and is added to the context.
        /// </summary>
        private GeoJSON TransformDTOToModel(DTO.GeoJSON geoJson, GeoJSON? fromGeoJson = null)
        {
            if (fromGeoJson == null)
            {
                fromGeoJson = new GeoJSON();
                fromGeoJson.Id = Guid.NewGuid();
                _context.Add(fromGeoJson);
            }
            fromGeoJson.Type = geoJson.Type;
            fromGeoJson.Drawing = geoJson.Drawing;
            fromGeoJson.Data = geoJson.Data;
            return fromGeoJson;
        }

        #endregion
    }
}
