/*
 * Carries a username and a password, each empty rather than null by default.
 */
namespace TORDABEX.Maps.Service.DTO;

public class Login
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
