/*
 * Exposes an exam's name, description and course name for a compact listing, plus a GoToExam
 * command that selects the exam and passes along the optional owning view model, which defaults to
 * null.
 */
using System.Windows.Input;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.ViewModels;

namespace Milavo.OfflineApp.ViewModels;
public class ExamSmViewModel : ViewModelBase
{
    public ExamSmViewModel(Models.Exam item, string courseName, ViewModelBase vm=null)
    {
        Title = item.Name;
        Desc = item.Desc;
        CourseName = courseName;
        GoToExam = new SelectExamCommand(item,vm);
    }

    public string Title { get; set; }
    public string Desc { get; set; }
    public string CourseName { get; set; }

    public bool HasCourseTitle =>
        CourseName.HasValue();
        
    public ICommand GoToExam { get; set; }
}
