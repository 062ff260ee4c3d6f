/*
 * Results view whose button handler starts another challenge: it clears the shared modal state,
 * then replaces the current page with a fresh instructions view model.
 */
namespace Milavo.OfflineApp.Views.Challenges;

/// <summary>
/// Interaction logic for ChallengesResults.xaml
/// </summary>
public partial class ChallengesResults
{
	public ChallengesResults()
	{
		this.InitializeComponent();
	}

	private void NewChallenge(object sender, System.Windows.RoutedEventArgs e)
	{
		Services.State.CurrModal = null;
		Services.State.CurrPage = new ViewModels.Challenges.ChallengesInstructionsViewModel();
	}
}
