/*
 * Code-behind for the exam view that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

public partial class Exam : UserControl
{
    public Exam()
    {
        this.InitializeComponent();
    }
}
