/*
 * Carries an action string given for an item by id, with the time it was taken.
 */
namespace TORDABEX.Maps.Service.DTO.Integration;

public class ActionEvent
{
    public Guid ItemId { get; set; }
    public string Action { get; set; } = string.Empty;
    public DateTime ActionTime { get; set; }
}
