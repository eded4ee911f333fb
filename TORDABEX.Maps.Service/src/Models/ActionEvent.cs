/*
 * A row of ActionEvents: an action string on the item of ItemId, at ActionTime.
 */
namespace TORDABEX.Maps.Service.Models;

public class ActionEvent
{
    public Guid Id { get; set; }
    public Guid ItemId { get; set; }
    public string Action { get; set; } = string.Empty;
    public DateTime ActionTime { get; set; }
}
