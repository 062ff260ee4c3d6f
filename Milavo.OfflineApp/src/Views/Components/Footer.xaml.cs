using System.Windows.Controls;

namespace Milavo.OfflineApp.Views.Components
{
    /// <summary>
    /// Interaction logic for Footer.xaml
    /// </summary>
    public partial class Footer : UserControl
    {
        /// <summary>
        /// Both speaker toggles swap their icons purely through style triggers.
        /// </summary>
        public Footer()
        {
            InitializeComponent();
        }
    }
}
