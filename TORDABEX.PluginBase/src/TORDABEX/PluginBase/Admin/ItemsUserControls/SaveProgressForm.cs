/*
 * Shows a DeviceItemSaver's progress as lines in a text box and guards closing. While the save is
 * unfinished, closing asks the user, and a Yes answer cancels the saver. Callers report progress
 * through UpdateProgress and finish with Close(true), which closes without asking.
 */
namespace TORDABEX.PluginBase.Admin.ItemsUserControls
{
    using System;
    using System.Windows.Forms;

    using TORDABEX.Common;
    using TORDABEX.PluginBase.ItemsManagement;

    public partial class SaveProgressForm : Form
    {
        private DeviceItemSaver saver;
        /// <summary>
        /// Set only by Close(bool); while false, every close attempt asks the user.
        /// </summary>
        private bool processFinished=false;
        internal SaveProgressForm(DeviceItemSaver saver)
        {
            InitializeComponent();
            this.txtSaveProgress.Text = "";
            this.saver = saver;
        }
        internal void UpdateProgress(DeviceItemSaverState state)
        {
            // Percentage is padded to two digits, for example 7 becomes "07% - message".
            this.txtSaveProgress.AppendText(state.Percentage.ToString("00") + "% - " + state.Message + Environment.NewLine);
        }

        private void SaveProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(processFinished)
            {
                e.Cancel = false;
            }
            else
            {
                if (MessageBox.Show("Are you sure you want to cancel the process?", "Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Question)==DialogResult.Yes)
                {
                    // Cancels the saver before the form closes; a No answer keeps the form open.
                    saver.Cancel();
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        internal void Close(bool processFinished)
        {
            // Stored before closing so the FormClosing handler sees it; passing false still asks
            // the user.
            this.processFinished=processFinished;
            this.Close();
        }

        private void SaveProgressForm_Load(object sender, EventArgs e)
        {
            this.Text = Globals.Traduce("Form_SaveProgress", "");
        }
    }
}
