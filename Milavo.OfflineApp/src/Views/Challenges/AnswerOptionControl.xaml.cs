using Milavo.OfflineApp.Helpers;
using Milavo.OfflineApp.ViewModels.Challenges;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using static Milavo.OfflineApp.Models.TriviaQ;

namespace Milavo.OfflineApp.Views.Challenges;

/// <summary>
/// Interaction logic for AnswerOptionControl.xaml
/// </summary>
public partial class AnswerOptionControl : UserControl
{
    public AnswerOptionControl()
    {
        InitializeComponent();

        // Only the default of true is seen here, so at construction this check does not grey the
        // control.
        if (!Enabled)
        {
            diamondDesign.Color = Brushes.DarkGray;
        }
    }

    /// <summary>
    /// XAML and bindings set a dependency property through SetValue directly, so the greying and
    /// its undoing run in EnabledProperty's change callback.
    /// </summary>
    public bool Enabled
    {
        get => (bool)GetValue(EnabledProperty);
        set
        {
            SetValue(EnabledProperty, value);

            if (!value)
            {
                diamondDesign.Color = Brushes.DarkGray;
            }
        }
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// Not a dependency property. It forwards to diamondDesign, so it cannot be bound on this
    /// control.
    /// </summary>
    public DiamondState State 
    {
        get => diamondDesign.State;
        set => diamondDesign.State = value; 
    }


    /// <summary>
    /// Hover is limited to Normal so the Correct, Wrong and Disabled colours set through State are
    /// not overwritten.
    /// </summary>
    private void MouseEnter(object sender, MouseEventArgs e)
    {
        //ignored if not enabled, or not in the original state (normal)
        if (!Enabled || State != DiamondState.Normal)
        {
            return;
        }

        diamondDesign.Color = Brushes.AliceBlue;
        // OverrideCursor applies to the whole application, so MouseLeave must reset it.
        Mouse.OverrideCursor = Cursors.Hand;

    }

    private void MouseLeave(object sender, MouseEventArgs e)
    {
        // The cursor is reset first, also for an option that changed state under the mouse.
        Mouse.OverrideCursor = Cursors.Arrow;

        //ignored if not enabled, or not in the original state (normal)
        if (!Enabled || State != DiamondState.Normal)
        {
            return;
        }

        diamondDesign.Color = Brushes.LightGray;
    }

    public static readonly DependencyProperty EnabledProperty =
        DependencyProperty.Register("Enabled", typeof(bool), typeof(AnswerOptionControl), new PropertyMetadata(true,
            (d, e) => ((AnswerOptionControl)d).diamondDesign.Color = (bool)e.NewValue ? Brushes.LightGray : Brushes.DarkGray));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(AnswerOptionControl), new PropertyMetadata("Answer"));
}
