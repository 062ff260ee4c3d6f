/*
 * A named course whose items each may hold a video, an exam, both or neither, with a SortID per
 * item.
 */
namespace Milavo.OfflineApp.Models;

public class Course
{
    public string? Name { get; set; }
    public List<CourseItem> Items { get; set; }

    public class CourseItem
    {
        public int SortID { get; set; }
        public Video? Video { get; set; }
        public Exam? Exam { get; set; }
    }
}
