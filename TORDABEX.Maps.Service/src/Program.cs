using System.Text;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Hubs;

var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;

// SQL Server is the database the installer sets up; Database:Provider "PostgreSQL" selects Npgsql.
bool postgreSql = config["Database:Provider"] == "PostgreSQL";
// Dates are kept without a time zone there too, as in SQL Server's datetime2.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", postgreSql);
builder.Services.AddDbContext<MapsContext>(options =>
{
    if (postgreSql)
    {
        options.UseNpgsql(config.GetConnectionString("MapsContext"));
    }
    else
    {
        options.UseSqlServer(config.GetConnectionString("MapsContext"));
    }
});

builder.Services.AddIdentity<IdentityUser, IdentityRole>().AddEntityFrameworkStores<MapsContext>();
// A request with a bearer token (the integration, LoginController's token) is read as JWT; any
// other by the sign-in cookie of the viewer.
builder.Services.AddAuthentication(options =>
{
    options.DefaultScheme = options.DefaultAuthenticateScheme = options.DefaultChallengeScheme = "JwtOrCookie";
})
.AddPolicyScheme("JwtOrCookie", null, options => options.ForwardDefaultSelector = context =>
    context.Request.Headers.Authorization.ToString().StartsWith("Bearer ")
        ? JwtBearerDefaults.AuthenticationScheme : IdentityConstants.ApplicationScheme)
.AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
{
    ValidIssuer = config["Jwt:Issuer"],
    ValidAudience = config["Jwt:Audience"],
    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(config["Jwt:Key"]!))
});
// The viewer's visitors who are not signed in get the guest login; the API answers with a status.
builder.Services.ConfigureApplicationCookie(options =>
{
    options.LoginPath = "/api/Login/GuestLogin";
    options.Events.OnRedirectToLogin = context => StatusForApi(context, StatusCodes.Status401Unauthorized);
    options.Events.OnRedirectToAccessDenied = context => StatusForApi(context, StatusCodes.Status403Forbidden);
});

builder.Services.AddControllersWithViews();
builder.Services.AddSignalR();

var app = builder.Build();

// The schema comes from the model; the roles the controllers name and the configured admin are
// made when missing.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<MapsContext>().Database.EnsureCreated();
    var roleManager = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
    foreach (var role in new[] { "Admin", "USER" })
    {
        if (!await roleManager.RoleExistsAsync(role))
        {
            await roleManager.CreateAsync(new IdentityRole(role));
        }
    }
    var userManager = scope.ServiceProvider.GetRequiredService<UserManager<IdentityUser>>();
    string? adminName = config["Admin:UserName"], adminPassword = config["Admin:Password"];
    if (!string.IsNullOrEmpty(adminName) && !string.IsNullOrEmpty(adminPassword)
        && await userManager.FindByNameAsync(adminName) == null)
    {
        var admin = new IdentityUser(adminName);
        var result = await userManager.CreateAsync(admin, adminPassword);
        if (!result.Succeeded)
        {
            throw new InvalidOperationException(string.Join(" ", result.Errors.Select(x => x.Description)));
        }
        await userManager.AddToRoleAsync(admin, "Admin");
    }
}

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Viewer/Error");
}
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute("default", "{controller=Viewer}/{action=Index}/{id?}");
app.MapHub<RefreshHub>("/refreshHub");

app.Run();

static Task StatusForApi(RedirectContext<CookieAuthenticationOptions> context, int status)
{
    if (context.Request.Path.StartsWithSegments("/api"))
    {
        context.Response.StatusCode = status;
    }
    else
    {
        context.Response.Redirect(context.RedirectUri);
    }
    return Task.CompletedTask;
}
