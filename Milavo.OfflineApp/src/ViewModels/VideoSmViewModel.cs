/*
 * Builds a compact video entry from a Models.Video: text fields, the first exam if any, a
 * formatted duration, and two FileViewModels. These watch the thumbnail and video files named
 * after the asset in My.DataFolder. Select and GoToExam commands are created for every entry.
 * Dispose disposes both file view models, releasing their event subscriptions and timers.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.ViewModels;
using Models = Milavo.OfflineApp.Models;

namespace Milavo.OfflineApp.ViewModels;
public class VideoSmViewModel : ViewModelBase
{
    private FileViewModel picFile;
    private FileViewModel videoFile;

    public VideoSmViewModel(Models.Video item, string courseName="")
    {
        Id = item.Id;
        Title = item.Title;
        CourseName = courseName;
        Desc = item.Desc;
        AuthorName = item.AuthorName;
        Subjects = item.Subjects;
        // A null or empty Exams list leaves Exam null, so HasExam is false.
        Exam = item.Exams?.FirstOrDefault();
        // TimeSpan formatting gives hours, minutes and seconds, so 3725 seconds becomes 01:02:05.
        Duration = TimeSpan.FromSeconds(item.DurationSecs).ToString();

        PicFile = new FileViewModel(Path.Combine(My.DataFolder, $"{item.Asset}.p"));
        VideoFile = new FileViewModel(Path.Combine(My.DataFolder, $"{item.Asset}.mp4"));

        Select = new SelectVideoCommand(this, item);
        // GoToExam is built even when Exam is null, and then receives null as its exam.
        GoToExam = new SelectExamCommand(Exam, this);
    }

    public int Id { get; set; }
    public string Title { get; set; }
    public string CourseName { get; set; }

    public string Desc { get; set; }
    public string AuthorName { get; set; }
    public string Subjects { get; set; }

    public bool HasCourseTitle =>
        CourseName.HasValue();
        
    public Models.Exam Exam { get; set; }
    public bool HasExam => Exam != null;

    public string Duration { get; }

    public FileViewModel PicFile
    {
        get => picFile;
        set
        {
            picFile = value;
            OnPropertyChanged(nameof(PicFile));
        }
    }

    public FileViewModel VideoFile
    {
        get => videoFile;
        set
        {
            videoFile = value;
            OnPropertyChanged(nameof(VideoFile));
        }
    }

    public ICommand Select { get; set; }
    public ICommand GoToExam { get; set; }

    public override void Dispose()
    {
        PicFile.Dispose();
        VideoFile.Dispose();
        base.Dispose();
    }
}
