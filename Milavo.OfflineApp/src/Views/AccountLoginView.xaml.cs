/*
 * Code-behind for the account login view that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

public partial class AccountLoginView : UserControl
{
    public AccountLoginView()
    {
        this.InitializeComponent();
    }
}
