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
        /// Displays User.FirstName and User.Email from whatever DataContext the host supplies.
        /// </summary>
        public Navbar()
        {
            InitializeComponent();
        }
    }
}
