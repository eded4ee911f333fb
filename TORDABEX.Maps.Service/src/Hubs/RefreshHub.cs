/*
 * Records each action sent to this SignalR hub as an event stamped with UTC time and saves it. It
 * then bulk-deletes events that are 24 hours old or older. Only the CONFIRM_ALARM action goes on
 * to ConfirmAlarm.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using TORDABEX.Maps.Service.Data;
using TORDABEX.Maps.Service.Models;

namespace TORDABEX.Maps.Service.Hubs
{
    public partial class RefreshHub : Hub
    {
        private readonly MapsContext _context;

        public RefreshHub(MapsContext context)
        {
            _context = context;
        }

        public async Task ItemAction(Guid item, string action)
        {
            var newEvent = new ActionEvent
            {
                ItemId = item,
                Action = action,
                ActionTime = DateTime.UtcNow
            };

            await SaveAction(newEvent);
            RemoveOldActions();

            if (action == "CONFIRM_ALARM")
            {
                ConfirmAlarm(item);
            }
        }

        private void RemoveOldActions()
        {
            // ExecuteDelete sends one DELETE to the database straight away and skips change
            // tracking. Called at 12:00 UTC, it removes events stamped at or before 12:00 the day
            // before, so the event just saved stays.
            _context.ActionEvents.Where(x => x.ActionTime <= DateTime.UtcNow.AddHours(-24))
                .ExecuteDelete();
        }

        private async Task SaveAction(ActionEvent newActionEvent)
        {
            _context.Add(newActionEvent);
            await _context.SaveChangesAsync();
        }
    }
}
