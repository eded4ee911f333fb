namespace TORDABEX.Maps.Service.Models;

/// <summary>A map as the tree query reads it: its submaps by id.</summary>
public class MapTreeItem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? AlarmColor { get; set; }
    public IEnumerable<Guid> Submaps { get; set; } = Enumerable.Empty<Guid>();
}
