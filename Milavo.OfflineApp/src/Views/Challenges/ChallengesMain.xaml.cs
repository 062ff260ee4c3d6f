/*
 * Entry screen for challenges: its button clears the shared State's modal and sets a new
 * ChallengesInstructionsViewModel as the current page, leading to the instructions step.
 */
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels.Challenges;
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views.Challenges;

/// <summary>
/// Interaction logic for ChallengesMain.xaml
/// </summary>
public partial class ChallengesMain : UserControl
{
    public ChallengesMain()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        //return to main
        State.CurrModal = null;

        State.CurrPage = new ChallengesInstructionsViewModel();
    }
}
