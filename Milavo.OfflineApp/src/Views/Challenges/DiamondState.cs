/*
 * Four visual states for a challenge diamond; Normal is zero, so it is the default value.
 */
using Milavo.OfflineApp.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Milavo.OfflineApp.ViewModels.Challenges;

namespace Milavo.OfflineApp.Views.Challenges
{
    public enum DiamondState
    {
        Normal,
        Disabled,
        Wrong,
        Correct,
    }
}
