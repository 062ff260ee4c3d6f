/*
 * Code-behind for the user login view that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

public partial class UserLoginView : UserControl
{
    public UserLoginView()
    {
        this.InitializeComponent();
    }
}
