/*
 * Describes an article attached to a video; only Title must be set when the object is created.
 */
namespace Milavo.OfflineApp.Models;

public class Article
{
    public int Id { get; set; }
    public required string Title { get; set; }
    public string? Desc { get; set; }
    public List<string>? Exts { get; set; }
    public string? AuthorName { get; set; }
    public string? Subjects { get; set; }
}
