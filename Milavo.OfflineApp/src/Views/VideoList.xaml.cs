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
    /// The groups, the lessons with their download state, and the placeholder fading are all
    /// bound or triggered in XAML.
    /// </summary>
    public VideoList()
    {
        InitializeComponent();
    }
}
