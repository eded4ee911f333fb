/*
 * Carries a menu item's id, its name and its action string.
 */
namespace TORDABEX.Maps.Service.DTO;

public class Menuitem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Action { get; set; } = string.Empty;
}
