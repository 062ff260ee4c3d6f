/*
 * User control exposing a string Text dependency property; the CLR wrapper only forwards to
 * GetValue and SetValue, so XAML bindings and styles work on it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Milavo.OfflineApp.Views.Challenges;

/// <summary>
/// Interaction logic for QuestionControl.xaml
/// </summary>
public partial class QuestionControl : UserControl
{
    public QuestionControl()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// When nothing sets or binds Text, it reads as "Question".
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(QuestionControl.Text), typeof(string), typeof(QuestionControl), new PropertyMetadata("Question"));
    public string Text
    {
        get { return (string)this.GetValue(TextProperty); }
        set { this.SetValue(TextProperty, value); }
    }
}
