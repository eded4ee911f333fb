namespace TORDABEX.Maps.Service.DTO;

public class MapItem
{
    public Guid Id { get; set; }
    /// <summary>The id of the item placed on the map.</summary>
    public Guid Item { get; set; }
    public double PositionX { get; set; }
    public double PositionY { get; set; }
}
