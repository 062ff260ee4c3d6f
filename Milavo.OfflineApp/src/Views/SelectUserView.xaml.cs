/*
 * Code-behind for the user selection view that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

public partial class SelectUserView : UserControl
{
    public SelectUserView()
    {
        this.InitializeComponent();
    }
}
