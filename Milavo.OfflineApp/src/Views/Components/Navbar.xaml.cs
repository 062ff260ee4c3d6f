using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views.Components
{
    /// <summary>
    /// Interaction logic for Navbar.xaml
    /// </summary>
    public partial class Navbar : UserControl
    {
        /// <summary>
        /// Shows NavbarViewModel: the family and profile names and the navigation buttons.
        /// </summary>
        public Navbar()
        {
            InitializeComponent();
        }
    }
}
