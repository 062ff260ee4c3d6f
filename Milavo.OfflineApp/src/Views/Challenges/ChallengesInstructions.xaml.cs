/*
 * Instructions screen for challenges: its button clears the shared State's modal and then makes a
 * new ChallengesQuestionViewModel the current page.
 */
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels.Challenges;
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views.Challenges;
/// <summary>
/// Interaction logic for ChallengesInstructions.xaml
/// </summary>
public partial class ChallengesInstructions : UserControl
{
    public ChallengesInstructions()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        //return to main
        State.CurrModal = null;
        
        // A fresh view model is made on every click rather than reusing an earlier one.
        State.CurrPage = new ChallengesQuestionViewModel();
    }
}
