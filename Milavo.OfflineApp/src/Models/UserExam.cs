/*
 * Exam result as sent in requests, built by ExamActionModel.ToRequest. The per-answer entries
 * carry question id, correctness and time created.
 */
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models;

public class UserExam
{
    public Guid AccountUid { get; set; }
    public int UserID { get; set; }
    public int ExamID { get; set; }
    public long Created { get; set; }
    public List<UserExamA>? Answers { get; set; }

    /// <summary>
    /// Not serialized, so it must be attached after loading.
    /// </summary>
    [JsonIgnore]
    public Exam? Exam { get; set; }

    public class UserExamA
    {
        public int ExamQID { get; set; }
        public bool IsCorrect { get; set; }
        public long Created { get; set; }
    }
}
