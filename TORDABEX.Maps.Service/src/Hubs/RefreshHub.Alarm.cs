using Microsoft.AspNetCore.SignalR;
using TORDABEX.Maps.Service.Helper;

namespace TORDABEX.Maps.Service.Hubs;

public partial class RefreshHub
{
    /// <summary>
    /// Clears the item's alarm, then recomputes the colours of the maps it stands on and tells the
    /// clients. It runs to its end before ItemAction returns, while the hub's context is alive.
    /// </summary>
    private void ConfirmAlarm(Guid itemId)
    {
        var item = _context.Items.Find(itemId);
        if (item == null)
        {
            return;
        }
        item.InAlarm = false;
        item.AlarmStatus = null;
        _context.SaveChanges();
        var hubContext = Context.GetHttpContext()!.RequestServices.GetRequiredService<IHubContext<RefreshHub>>();
        AlarmsHelper.UpdateAlarmStateAsync(_context, hubContext, itemId).GetAwaiter().GetResult();
    }
}
