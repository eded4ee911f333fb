namespace TORDABEX.Maps.Service.Models;

public class Item
{
    public Guid Id { get; set; }
    public Guid TypeId { get; set; }
    public ItemType Type { get; set; } = null!;
    public string? ExternalId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public Guid IconId { get; set; }
    public Icon Icon { get; set; } = null!;
    public string? Status { get; set; }
    public string? PreviewURL { get; set; }
    public bool InAlarm { get; set; }
    /// <summary>Name of one of the type's alarm statuses; it sets the colour of the maps the item stands on.</summary>
    public string? AlarmStatus { get; set; }
}
