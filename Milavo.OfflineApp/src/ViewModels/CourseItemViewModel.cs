/*
 * Wraps one course entry for display, tagged with the group it belongs to, holding a
 * VideoSmViewModel, an ExamSmViewModel or, when built from a CourseItem, whichever of the two that
 * item carries. IsVideo and IsExam report which wrapper was made, and Dispose releases both.
 */
using System;
using Milavo.OfflineApp.Models;
using Course = Milavo.OfflineApp.Models.Course;

namespace Milavo.OfflineApp.ViewModels;

public class CourseItemViewModel : ViewModelBase, IDisposable
{
    public CourseItemViewModel(int groupID, Video video, string courseName = "")
    {
        GroupID = groupID;
        Video = new VideoSmViewModel(video, courseName);
    }

    public CourseItemViewModel(int groupID, Exam exam)
    {
        GroupID = groupID;
        Exam = new ExamSmViewModel(exam, "");
    }

    /// <summary>
    /// Both children are set when the item has both a video and an exam, and neither is set when it
    /// has none.
    /// </summary>
    public CourseItemViewModel(int groupID, Course.CourseItem item, string courseName)
    {
        GroupID = groupID;
        if (item.Video != null) Video = new VideoSmViewModel(item.Video, courseName);
        if (item.Exam != null) Exam = new ExamSmViewModel(item.Exam, courseName);
    }

    public int GroupID { get; set; }
    public VideoSmViewModel Video { get; set; }
    public ExamSmViewModel Exam { get; set; }
    public bool IsVideo => Video != null;
    public bool IsExam => Exam != null;

    public override void Dispose()
    {
        Video?.Dispose();
        Exam?.Dispose();
    }
}
