/*
 * A stored item type; MapsContext requires each of its alarm statuses and menu items to belong to
 * a type.
 */
namespace TORDABEX.Maps.Service.Models;

public class ItemType
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public List<AlarmStatus> StatusList { get; set; } = new();
    public List<Menuitem> Menuitems { get; set; } = new();
}
