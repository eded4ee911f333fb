using System.Windows.Controls;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace TORDABEX.Dashboard.Plugin.Client
{
    /// <summary>
    /// WPF usercontrol to display for Dashboard properties
    /// </summary>
    public partial class DashboardSettingsPanelUserControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the DashboardSettingsPanelUserControl class
        /// </summary>
        public DashboardSettingsPanelUserControl()
        {
            // Creates txtDashboardURL from the XAML, so DashboardURL must not be used before this
            // call.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the DashboardURL from/to the text box
        /// </summary>
        public string DashboardURL
        {
            get { return txtDashboardURL.Text; }
            // Null is stored as an empty string, so the getter never returns null after this
            // setter runs.
            set { txtDashboardURL.Text = value ?? ""; }
        }
    }
}
