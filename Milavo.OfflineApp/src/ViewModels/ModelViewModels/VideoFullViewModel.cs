/*
 * Turns a video model into the values the full video screen binds to. It builds the poster and
 * media file paths under My.DataFolder, keeps only the first exam, and records the course the
 * video was opened from.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Milavo.OfflineApp.ViewModels.ModelViewModels
{
    public class VideoFullViewModel
    {
        public VideoFullViewModel(Video item, string courseName)
        {
            Id = item.Id;
            Title = item.Title;
            Desc = item.Desc;
            // The picture path is the asset name plus ".p" inside the data folder, and the media
            // source below is the same name plus ".mp4".
            Pic = Path.Combine(My.DataFolder, item.Asset + ".p");
            // The Uri(string) constructor accepts only an absolute path here, so a relative data
            // folder would throw UriFormatException.
            Src = new Uri(Path.Combine(My.DataFolder, item.Asset + ".mp4"));
            AuthorName = item.AuthorName;
            Subjects = item.Subjects;
            // Only the first exam is kept; a null or empty Exams list leaves Exam null and HasExam
            // false.
            Exam = item.Exams?.FirstOrDefault();
            CourseName = courseName;
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Desc { get; set; }
        public string Pic { get; set; }
        public Uri Src { get; set; }
        public string AuthorName { get; set; }
        public string Subjects { get; set; }
        public Exam Exam { get; set; }
        public bool HasExam => Exam != null;
        public string CourseName { get; set; }
        public bool HasCourseTitle => CourseName.HasValue();
        /// <summary>
        /// The constructor never sets PlayPause, so it stays null unless a caller assigns it.
        /// </summary>
        public ICommand PlayPause { get; set; }
    }
}
