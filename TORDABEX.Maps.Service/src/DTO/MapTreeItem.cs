/*
 * One node of the map tree; unlike the model's node, its submaps nest as full nodes, not ids.
 */
namespace TORDABEX.Maps.Service.DTO;

public class MapTreeItem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? AlarmColor { get; set; }
    public List<MapTreeItem> Submaps { get; set; } = new();
}
