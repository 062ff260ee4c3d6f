/*
 * Describes a video. SyncService uses Asset to name the local files, "{Asset}.p", "{Asset}.mp4"
 * and "{Asset}.pdf", and fetches the PDF only when Articles is non-empty.
 */
namespace Milavo.OfflineApp.Models;

public class Video
{
    public int Id { get; set; }
    public required string Asset { get; set; }
    public required string Title { get; set; }
    public string? Desc { get; set; }
    public string? Pic { get; set; }
    public string? AuthorName { get; set; }
    public int DurationSecs { get; set; }
    public string? Subjects { get; set; }
    public List<Article>? Articles { get; set; }
    public List<Exam>? Exams { get; set; }
}
