namespace TORDABEX.Maps.Service.DTO;

public class NewMap
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    /// <summary>The map this one is a submap of.</summary>
    public Guid? Parent { get; set; }
}
