/*
 * Models the account's offline data: account flags and, per user, a name, a daily limit, a grade
 * and lists of videos, courses and daily usage. First and last name use the lower-case JSON names
 * fname and lname.
 */
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models;

public class Data
{
    public Guid Uid { get; set; }

    [JsonPropertyName("fname")]
    public string? FName { get; set; }

    [JsonPropertyName("lname")]
    public string? LName { get; set; }
    public bool IsInactive { get; set; }
    public bool IsTrial { get; set; }

    [Obsolete("Use IsSubscribed instead")]
    public bool IsValidLicense { get; set; }
    public bool IsSubscribed { get; set; }

    public bool HasCourse { get; set; }
    public bool IsChallenge { get; set; }
    public List<User>? Users { get; set; }
}

public class User
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Starts as a default LimitInfo, so Value is 0 and Unit is NoLimit until the data sets it.
    /// </summary>
    public LimitInfo Limit { get; set; } = new LimitInfo();
    public bool IsMale { get; set; }
    public int Grade { get; set; }

    /// <summary>
    /// Not serialized. Grades 11 and 12 map to fixed two-letter strings. Any other grade becomes
    /// the single character at code point 1488 + Grade - 1, so grade 1 gives 1488 and grade 4 gives
    /// 1491.
    /// </summary>
    [JsonIgnore]
    public string GradeName
    {
        get
        {
            return Grade switch
            {
                11 => "יא",
                12 => "יב",
                _ => ((char)(1488 + Grade - 1)).ToString()
            };
        }
    }

    public string Pwd { get; set; } = string.Empty;
    public List<Video>? Videos { get; set; }
    public List<Course>? Courses { get; set; }
    public List<UserDailyView>? DailyUsage { get; set; }
}
