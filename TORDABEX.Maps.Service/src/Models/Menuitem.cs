namespace TORDABEX.Maps.Service.Models;

public class Menuitem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>Sent to the hub's ItemAction when the viewer's user picks the menu item.</summary>
    public string Action { get; set; } = string.Empty;
}
