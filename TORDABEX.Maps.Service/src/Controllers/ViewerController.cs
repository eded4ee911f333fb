/*
 * Serves the MVC viewer page, optionally for a parent map and a selected submap, and relays
 * content from an item's preview URL for authenticated users. It also signs the user out and shows
 * the error page. A single static HttpClient with its handler is shared by every request to this
 * controller.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Models;

namespace TORDABEX.Maps.Service.Controllers
{
    [Authorize]
    public class ViewerController : Controller
    {
        private readonly SignInManager<IdentityUser> _signInManager;
        private readonly ILogger<ViewerController> _logger;
        private readonly MapsContext _context;

        private static readonly HttpClientHandler handler = new HttpClientHandler();

        private static readonly HttpClient _httpClient = new HttpClient(handler);

        public ViewerController(
            SignInManager<IdentityUser> signInManager, ILogger<ViewerController> logger, MapsContext context)
        { 
            _signInManager = signInManager;
            _logger = logger;
            _context = context;
        }

        public IActionResult Index()
        {
            return View("Viewer");
        }

        /// <summary>
        /// Passes the route id to the Viewer view as the parent map, with no submap selected.
        /// </summary>
        [HttpGet]
        [Route("Map/{id}")]
        public IActionResult Map(Guid id)
        {
            var vm = new ViewerViewModel()
            {
                ParentMapId = id
            };

            return View("Viewer", vm);
        }

        /// <summary>
        /// Passes the parent map and the submap to select to the same Viewer view.
        /// </summary>
        [HttpGet]
        [Route("Map/{idParent}/{id}")]
        public IActionResult Map(Guid idParent, Guid id)
        {
            var vm = new ViewerViewModel()
            {
                ParentMapId = idParent,
                SelectedMapId = id
            };

            return View("Viewer", vm);
        }
    
        //Get URL for listening to Strems: only an item's preview URL, as the viewer asks for
        public async Task<IActionResult> GetUrl(string url)
        {
            // Fetches a URL only when it equals the PreviewURL of some stored item. Any other
            // value returns 404 without making a request.
            if (!await _context.Items.AnyAsync(x => x.PreviewURL == url))
            {
                return NotFound();
            }
            HttpResponseMessage response = await _httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                return Ok(await response.Content.ReadAsStreamAsync());
            }
            else
            {
                // Passes the upstream status code and body text straight through to the caller.
                return StatusCode((int)response.StatusCode,(await response.Content.ReadAsStringAsync()));
            }
        }
        
        public async Task<IActionResult> Logout(string? returnUrl = null)
        {
            await _signInManager.SignOutAsync();
            _logger.LogInformation("User logged out.");
            if (returnUrl != null)
            {
                // LocalRedirect accepts only local URLs, so a returnUrl that points to another
                // site is rejected rather than followed.
                return LocalRedirect(returnUrl);
            }
            else
            {
                return RedirectToAction(nameof(Index));
            }
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Uses the current Activity id when tracing is active, and otherwise the request's
            // TraceIdentifier.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
