/*
 * One placement of an item on a map, at PositionX and PositionY.
 */
namespace TORDABEX.Maps.Service.Models;

public class MapItem
{
    public Guid Id { get; set; }
    public Guid ItemId { get; set; }
    public Item Item { get; set; } = null!;
    public double PositionX { get; set; }
    public double PositionY { get; set; }
}
