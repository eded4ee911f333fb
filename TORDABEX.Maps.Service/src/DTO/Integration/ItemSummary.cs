/*
 * Carries an item without its description, icon or alarm status; unlike the integration Item, its
 * Id and InAlarm cannot be null.
 */
namespace TORDABEX.Maps.Service.DTO.Integration;

public class ItemSummary
{
    public Guid Id { get; set; }
    public Guid TypeId { get; set; }
    public string? ExternalId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Status { get; set; }
    public string? PreviewURL { get; set; }
    public bool InAlarm { get; set; }
}
