/*
 * Carries an item type's id and name with its alarm statuses, an empty sequence by default.
 */
namespace TORDABEX.Maps.Service.DTO.Integration;

public class ItemTypeAlarmStatus
{
    public Guid ItemTypeId { get; set; }
    public string ItemType { get; set; } = string.Empty;
    public IEnumerable<AlarmStatus> StatusList { get; set; } = Enumerable.Empty<AlarmStatus>();
}
