/*
 * Alarm lifecycle states with explicit numbers that do not depend on declaration order.
 */
namespace TORDABEX.Core.Entities.Notifications
{
    public enum AlarmState
    {
        AlarmNew = 1,
        InProgress = 2,
        Archived = 10,
        Discarded = 20,
        Historified = 99,
        NewSilenced = 100
    }
}
