using Milavo.OfflineApp.Services;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views;

/// <summary>
/// Interaction logic for VideoList.xaml
/// </summary>
public partial class VideoList : UserControl
{
    /// <summary>
    /// Download state and placeholder fading are handled entirely by XAML triggers.
    /// </summary>
    public VideoList()
    {
        InitializeComponent();
    }
}
