using Milavo.OfflineApp.Helpers;
using static Milavo.OfflineApp.Models.TriviaGame;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using Milavo.OfflineApp.ViewModels.Challenges;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using static Milavo.OfflineApp.Models.TriviaQ;

namespace Milavo.OfflineApp.Views.Challenges;

/// <summary>
/// Interaction logic for ChallengesQuestion.xaml
/// </summary>
public partial class ChallengesQuestion : UserControl
{
    private ChallengesQuestionViewModel? data;
    List<AnswerOptionControl> answerControls;

    /// <summary>
    /// Elapsed fires on a thread-pool thread, which is why AutoNextClick marshals its work onto the
    /// dispatcher.
    /// </summary>
    private System.Timers.Timer timerAutoNext;
    private DateTime autoNextStart;

    public ChallengesQuestion()
    {
        InitializeComponent();

        //initialize timer for auto next
        timerAutoNext = new System.Timers.Timer();
        // Ticks every half second, so the countdown digit changes at least once per second.
        timerAutoNext.Interval = 500;
        timerAutoNext.Elapsed += AutoNextClick;
        timerAutoNext.Stop();

        // Question time is QSecs clamped to 30..60 seconds. For example, 20 becomes 30 and 90
        // becomes 60.
        timer1.TotalSeconds = 
            Math.Min(Math.Max(State.CurrDataTrivia.Settings.QSecs, 30), 60);

        timer1.TimeUp += TimerUp;

        answerControls = new List<AnswerOptionControl>() { a0, a1, a2, a3 };

        foreach (var control in answerControls)
        {
            control.State = DiamondState.Normal;
        }
    }


    private void AutoNextClick(object? sender, System.Timers.ElapsedEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Elapsed seconds are truncated, so 3.7 s gives 3 and shows 2 left. After 5 s the
            // timer stops before advancing, so it cannot fire a second advance.
            var elapsed = (int)(DateTime.Now - autoNextStart).TotalSeconds;
            var timeLeft = 5 - elapsed;

            if (timeLeft <= 0)
            {
                timerAutoNext.Stop();
                NextQuestion(null, null);
                return;
            }

            tbAutoNextTimeLeft.Text = timeLeft.ToString();
        });
    }

    //when no answer is selected, the correct answer is shown and the auto next starts
    private void TimerUp(object? sender, EventArgs e)
    {
        // Nothing is recorded on the question here, so a timed-out question keeps no selected
        // answer, score or bonus. The other options are disabled, so none can be chosen late.
        foreach (var control in answerControls)
        {
            control.State = DiamondState.Disabled;
        }
        getCorrectAnswerControl().State = DiamondState.Correct;
        ShowNextButton();
        SetNotification($"זמנך תם");
    }

    private async Task GoToResultsAsync()
    {
        // A lifeline counts as used when its Can flag is false. The flags are reset only by
        // NewDataContext.
        var lifelinesUsed = new List<string>();

        if (!data!.CanSplit)
            lifelinesUsed.Add("50:50");

        if (!data!.CanSolve)
            lifelinesUsed.Add("גלה לי");

        var lifeLines =
            lifelinesUsed.Any()
                ? string.Join(" | ", lifelinesUsed)
                : "ללא";


        // Awaited before the page switch. Created is in Unix seconds, UTC.
        await State.ChallengesLog.UploadOrSave(
            new Models.TriviaGameModel
            {
                AccountUid = State.CurrAccount.Uid,
                UserID = State.CurrUser.Id,
                Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                Score = data.TotalScore,
                Bonus = data.TotalBonus,
                Answers = data.Answers
            }, saveIfClosed: true);

        //go to results
        State.CurrModal = null; //exit from full nav screen
        // Aggregate without a seed throws on an empty sequence, so Subjects needs at least one
        // entry.
        State.CurrPage = new ChallengesResultsViewModel
        {
            TimeTaken = data.TotalTime + " שניות",
            Score = data.TotalScore,
            Bonus = data.TotalBonus,
            Lifelines = lifeLines,
            Subjects = data.Subjects.Aggregate((a, b) => a + ", " + b)
        };
    }

    //starts the question timer when it is loaded
    private void TimerLoaded(object sender, RoutedEventArgs e)
    {
        timer1.Start();
    }

    //selected answer
    private void AnswerSelected(object sender, MouseButtonEventArgs e)
    {
        // Only Normal options accept a click, which excludes options disabled by 50:50 and options
        // already marked. This also rejects a null sender coming from SolveClick.
        if (sender is not AnswerOptionControl aoc || aoc.State != DiamondState.Normal) //another if in case pressed twice
        {
            return;
        }

        if (((FrameworkElement)sender).DataContext is not TriviaAnswerInfo answer)
        {
            return;
        }

        var currQuestion = data!.CurrQuestion;

        //shouldn't happen
        if (currQuestion.SelectedAnswer != null)
            return;

        //stop timer, only once an answer is taken, so a click on a disabled option leaves it running
        timer1.Stop();

        currQuestion.SelectedAnswer = answer;
        // Elapsed answer time. For example, a total of 45 with 38 left gives 7.
        currQuestion.AnswerTime = timer1.TotalSeconds - timer1.TimeLeft;
        currQuestion.HasAnswered = true;

        //right answer?
        if (answer.IsCorrect)
        {
            currQuestion.IsCorrect = true;
            currQuestion.Score = 10;

            //bonus is set only if no lifeline is used
            if(currQuestion.Helps == TriviaHelps.none) {
                // B1 is checked first, and B2 applies only to answers slower than B1. For example,
                // with B1.Time 5 and B2.Time 10, an answer at 7 s gets B2.Bonus.
                if (currQuestion.AnswerTime <= State.CurrDataTrivia.Settings.B1.Time)
                {
                    currQuestion.Bonus = State.CurrDataTrivia.Settings.B1.Bonus;
                }

                //second bonus time only if the first one wasn't met
                else if (currQuestion.AnswerTime <= State.CurrDataTrivia.Settings.B2.Time)
                {
                    currQuestion.Bonus = State.CurrDataTrivia.Settings.B2.Bonus;
                }
            }

            aoc.State = DiamondState.Correct;
        }

        else
        {
            aoc.State = DiamondState.Wrong;
            getCorrectAnswerControl().State = DiamondState.Correct;
        }


        ShowNextButton();

        // SelectedAnswer was set above, so the null-forgiving operator holds.
        if (currQuestion.SelectedAnswer!.IsCorrect)
            SetNotification("תשובה הנכונה");
        else
            SetNotification("בחרת תשובה לא נכונה");
    }


    /// <summary>
    /// Start comes before autoNextStart is set. The tick body runs via Dispatcher.Invoke on this UI
    /// thread, so it cannot read autoNextStart before this method returns.
    /// </summary>
    private void ShowNextButton()
    {
        stackNext.Visibility = Visibility.Visible;
        tbAutoNextTimeLeft.Text = "5";
        timerAutoNext.Start();
        autoNextStart = DateTime.Now;
    }


    /// <summary>
    /// Returns the first option whose bound answer is correct, or null. The cast throws if a
    /// DataContext is not a TriviaAnswerInfo.
    /// </summary>
    private AnswerOptionControl? getCorrectAnswerControl()
    {
        foreach (var ansCtrl in answerControls)
        {
            if (ansCtrl is AnswerOptionControl ansOptCtrl)
            {
                if (((TriviaAnswerInfo)ansOptCtrl.DataContext).IsCorrect){
                    return ansOptCtrl;
            }
        }
    }

            //shouldn't happen
        return null;

    }


    private void SolveClick(object sender, RoutedEventArgs e)
    {
        // Refused once used, after an answer, or once the time is up.
        if (!data!.CanSolve || data!.CurrQuestion.SelectedAnswer != null || timer1.TimeLeft <= 0)
            return;

        data!.CanSolve = false;
        
        // Set before AnswerSelected runs, so a revealed answer scores 10 with no time bonus.
        data!.CurrQuestion.Helps =
            TriviaHelps.ShowMe;

        var correctAnswer = getCorrectAnswerControl();

        //simulating an AnswerSelected event
        AnswerSelected(correctAnswer, null);

        SetNotification("השתמשת ב\"גלה לי\"");
    }


    /// <summary>
    /// Refused once used, after an answer, or once the time is up. With three wrong answers, one
    /// wrong answer stays enabled beside the correct one.
    /// </summary>
    private void SplitClick(object sender, RoutedEventArgs e)
    {
        if (!data!.CanSplit || data!.CurrQuestion.SelectedAnswer != null || timer1.TimeLeft <= 0)
            return;
        
        data!.CanSplit = false;

        //lifeline set as used
        data!.CurrQuestion.Helps = TriviaHelps._5050;

        //get two random wrong answers
        var wrongAnswers = answerControls.Where(x =>
            !((TriviaAnswerInfo)x.DataContext).IsCorrect)
            .OrderBy((_) => Guid.NewGuid())
            .Take(2)
            .ToList();


        foreach (var wrongAnswer in wrongAnswers)
        {
            wrongAnswer.State = DiamondState.Disabled;
        }

        SetNotification("השתמשת ב\"50:50\"");
    }

    //reassign object
    private void NewDataContext(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Lifelines reset only when a new view model is assigned, so each is available once per
        // game, not once per question.
        data = (ChallengesQuestionViewModel)e.NewValue;

        if (data != null)
        {
            //reset lifelines
            data.CanSplit = true;
            data.CanSolve = true;
        }
    }

    /// <summary>
    /// Called from the Next button and, with null arguments, from the auto-next countdown.
    /// </summary>
    private async void NextQuestion(object? sender, RoutedEventArgs? e)
    {
        //handler can be called manually
        timerAutoNext.Stop();

        //if state is last question, go to results
        if (data!.IsLastQuestion)
        {
            await GoToResultsAsync();
        }

        else
        {
            data.NextQuestion();
        }

    }

    private void SetNotification(string message)
    {
        pnlNotification.Visibility = Visibility.Visible;
        tbNotification.Text = message;
    }

    /// <summary>
    /// Raised through TargetUpdated, because the question binding sets NotifyOnTargetUpdated. This
    /// restarts timer1 and returns all four options to Normal for each question.
    /// </summary>
    private void NewQuestion(object sender, System.Windows.Data.DataTransferEventArgs e)
    {
        if (data == null)
        {
            return;
        }

        //this event is raised every time there is a new question being set to the view
        timer1.Start();

        //reset page and controls
        pnlNotification.Visibility = Visibility.Collapsed;

        //set the next button to either go next or to results
        if (data.IsLastQuestion)
        {
            btnNext.Content = "לסיכום >>";
        }

        else
        {
            btnNext.Content = "לשאלה הבאה >>";
        }

        stackNext.Visibility = Visibility.Collapsed;


        foreach (var control in answerControls)
        {
            control.State = DiamondState.Normal;
        }
    }
}
