/*
 * Carries a map with its background, size, placed items and drawings, both lists empty by default;
 * it holds no submaps.
 */
namespace TORDABEX.Maps.Service.DTO;

public class Map
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string Background { get; set; } = string.Empty;
    public int Width { get; set; }
    public int Height { get; set; }
    public List<MapItem> Items { get; set; } = new();
    public List<GeoJSON> GeoJSON { get; set; } = new();
}
