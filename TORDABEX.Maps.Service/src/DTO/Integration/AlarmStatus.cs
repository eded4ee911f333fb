/*
 * Carries an alarm status by name, with its priority number and colour string.
 */
namespace TORDABEX.Maps.Service.DTO.Integration;

public class AlarmStatus
{
    public string Name { get; set; } = string.Empty;
    public int Priority { get; set; }
    public string Color { get; set; } = string.Empty;
}
