/*
 * Carries an item with its menu items; unlike the integration Item, InAlarm cannot be null and no
 * alarm status is carried.
 */
namespace TORDABEX.Maps.Service.DTO;

public class Item
{
    public Guid Id { get; set; }
    public Guid TypeId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    /// <summary>
    /// The icon is referenced by its id, not by its data.
    /// </summary>
    public Guid IconId { get; set; }
    public string? Status { get; set; }
    public string? PreviewURL { get; set; }
    public bool InAlarm { get; set; }
    public List<Menuitem> Menuitems { get; set; } = new();
}
