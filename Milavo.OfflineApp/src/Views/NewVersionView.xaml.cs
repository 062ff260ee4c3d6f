/*
 * Code-behind for the new version view that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

public partial class NewVersionView : UserControl
{
    public NewVersionView()
    {
        this.InitializeComponent();
    }
}
