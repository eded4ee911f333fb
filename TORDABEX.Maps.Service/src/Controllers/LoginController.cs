/*
 * Signs users in three ways. Login checks a username and password with ASP.NET Core Identity and
 * returns a signed JWT carrying the user's id, name and roles. GuestLogin signs an unauthenticated
 * caller in through the SignInManager with a made-up guest identity and redirects to the Viewer
 * pages. ImplicitLogin turns a principal that is already authenticated, for example by a bearer
 * token from Login, into a SignInManager sign-in. The class has no [Authorize], so every action
 * also answers anonymous callers.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.DTO;

namespace TORDABEX.Maps.Service.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class LoginController : ControllerBase
    {
        private readonly ILogger<ItemController> _logger;
        private readonly IConfiguration _config;
        private readonly UserManager<IdentityUser> _userManager;
        private readonly MapsContext _context;
        private SignInManager<IdentityUser> _signInManager;

        public LoginController(ILogger<ItemController> logger, IConfiguration config, UserManager<IdentityUser> userManager, SignInManager<IdentityUser> signInManager, MapsContext context)
        {
            _logger = logger;
            _config = config;
            _userManager = userManager;
            _signInManager = signInManager;
            _context = context;
        }

        [HttpPost]
        public async Task<IActionResult> Login(Login login)
        {
            var user = await _userManager.FindByNameAsync(login.Username);
            // An unknown username and a wrong password both return the same Forbid result, so the
            // response does not show which check failed.
            if (user == null || !await _userManager.CheckPasswordAsync(user, login.Password))
            {
                return Forbid();
            }

            var roles = await _userManager.GetRolesAsync(user);

            var claims = new List<System.Security.Claims.Claim>
            {
                new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.NameIdentifier, user.Id),
                new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.Name, user.UserName)
            };

            // Each role becomes its own Role claim, so a user with roles A and B gets two claims.
            foreach (var role in roles)
            {
                claims.Add(new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.Role, role));
            }

            // The signing key is the UTF-8 bytes of the Jwt:Key setting. The same setting must be
            // used wherever tokens are validated, or every token is rejected.
            var key = new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(_config["Jwt:Key"]!));
            var creds = new Microsoft.IdentityModel.Tokens.SigningCredentials(key, Microsoft.IdentityModel.Tokens.SecurityAlgorithms.HmacSha256);

            // 720 minutes gives each token a twelve-hour lifetime from the moment of login. Issuer
            // and audience come from Jwt:Issuer and Jwt:Audience.
            var jwtToken = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(_config["Jwt:Issuer"], _config["Jwt:Audience"], claims,
                expires: DateTime.Now.AddMinutes(720), signingCredentials: creds);

            var token = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().WriteToken(jwtToken);

            // The body is a JSON object with a single token property holding the compact JWT
            // string.
            return Ok(new { token });
        }

        [HttpGet("GuestLogin")]
        public async Task<IActionResult> GuestLoginAsync(string? userName, Guid? mapId)
        {
            // Sign-in happens only for unauthenticated callers. A caller who is already signed in
            // skips it and is only redirected.
            if (User.Identity != null && !User.Identity.IsAuthenticated)
            {
                if (userName == null)
                {
                    userName = "Guest";
                }

                // The user is built in memory and never stored. Every guest gets the same
                // Guid.Empty id, and the name is "Guest" unless the caller passes one.
                IdentityUser user = new(userName) { Id = Guid.Empty.ToString() };

                // The Anonymous claim gets a fresh Guid on each sign-in, which tells guest
                // sessions apart even though they share NameIdentifier. Every guest gets the USER
                // role.
                var claims = new List<System.Security.Claims.Claim>
                {
                    new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.Anonymous, Guid.NewGuid().ToString()),
                    new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.NameIdentifier, user.Id),
                    new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.Name, user.UserName),
                    new System.Security.Claims.Claim(System.Security.Claims.ClaimTypes.Role, "USER")
                };

                // A non-persistent sign-in does not outlast the browser session.
                await _signInManager.SignInWithClaimsAsync(user, isPersistent: false, claims);
            }

            // With a mapId the caller lands on Viewer/Map for that id; otherwise on Viewer/Index.
            if (mapId != null)
            {
                return RedirectToAction("Map", "Viewer", new { id = mapId.Value });
            }
            else
            {
                return RedirectToAction("Index", "Viewer");
            }
        }

        [HttpGet]
        public async Task<IActionResult> ImplicitLogin()
        {
            // A caller already signed in through SignInManager gets 200 at once.
            if (!_signInManager.IsSignedIn(User))
            {
                if (User.Identity != null && User.Identity.IsAuthenticated)
                {
                    // GetUserAsync resolves the user from the principal's user id claim, which
                    // Login fills from user.Id. If no stored user matches, the request gets 400.
                    var user = await _userManager.GetUserAsync(User);
                    if (user != null)
                    {
                        await _signInManager.SignInAsync(user, false);
                    }
                    else
                    {
                        return BadRequest();
                    }
                }
                else
                {
                    // A caller with no authenticated identity at all gets 401.
                    return Unauthorized();
                }
            }

            return Ok();
        }

        [HttpGet]
        [Route("KeepAlive")]
        public IActionResult KeepAlive()
        {
            return Ok();
        }
    }
}
