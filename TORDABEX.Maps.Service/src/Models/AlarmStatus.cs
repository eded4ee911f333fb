namespace TORDABEX.Maps.Service.Models;

public class AlarmStatus
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>The lowest value has the highest priority.</summary>
    public int Priority { get; set; }
    public string Color { get; set; } = string.Empty;
}
