using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TORDABEX.PluginBase.Admin.ItemsUserControls;
using VideoOS.Platform;

namespace TORDABEX.PluginBase.ItemsManagement
{
    /// <summary>
    /// Saves a plug-in's items one by one while SaveProgressForm shows a line for each; closing the
    /// form asks, and a confirmed close cancels the items not saved yet.
    /// </summary>
    public class DeviceItemSaver
    {
        private readonly List<Item> items;
        private SaveProgressForm form;
        private bool cancelled;

        public DeviceItemSaver(IEnumerable<Item> items)
        {
            this.items = items.ToList();
        }

        /// <summary>
        /// Shows the form over the owner until the items are saved or the save is cancelled; true
        /// when every item was saved.
        /// </summary>
        public bool Save(IWin32Window owner = null)
        {
            cancelled = false;
            using (form = new SaveProgressForm(this))
            {
                form.Shown += (sender, e) => SaveItems();
                form.ShowDialog(owner);
            }
            return !cancelled;
        }

        /// <summary>Stops the save before the next item.</summary>
        public void Cancel()
        {
            cancelled = true;
        }

        private void SaveItems()
        {
            for (int i = 0; i < items.Count && !cancelled; i++)
            {
                Configuration.Instance.SaveItemConfiguration(Definition.PluginId, items[i]);
                form.UpdateProgress(new DeviceItemSaverState { Percentage = (i + 1) * 100 / items.Count, Message = "Saved " + items[i].Name });
                // Lets the operator close the form, and so cancel, between two items.
                Application.DoEvents();
            }
            if (!cancelled) form.Close(true);
        }
    }

    /// <summary>How far a save has come.</summary>
    public class DeviceItemSaverState
    {
        public int Percentage { get; set; }

        public string Message { get; set; }
    }
}
