/*
 * Code-behind for the message view that only loads its markup.
 */
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

public partial class MsgView : UserControl
{
    public MsgView()
    {
        this.InitializeComponent();
    }
}
