namespace TORDABEX.Maps.Service.DTO.Integration;

public class Item
{
    public Guid? Id { get; set; }
    public Guid TypeId { get; set; }
    public string? ExternalId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    /// <summary>The icon's data; items with the same data share one icon.</summary>
    public string? Icon { get; set; }
    public string? Status { get; set; }
    public string? PreviewURL { get; set; }
    public bool? InAlarm { get; set; }
    public string? AlarmStatus { get; set; }
}
