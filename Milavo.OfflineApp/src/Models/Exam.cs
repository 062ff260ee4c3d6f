/*
 * Defines an exam as a list of questions, each with answer options that carry a correctness flag.
 * The question text maps to "q", and the answer text and flag map to "t" and "v".
 */
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models;

public class Exam
{
    public int Id { get; set; }
    public required string Name { get; set; }
    public string? Desc { get; set; }
    public List<QuestionInfo>? Qs { get; set; }

    public class QuestionInfo
    {
        public int Id { get; set; }

        [JsonPropertyName("q")]
        public required string Question { get; set; }
        /// <summary>
        /// Answers may be null, so callers must check before iterating.
        /// </summary>
        public List<AnswerInfo>? Answers { get; set; }
    }

    public class AnswerInfo
    {
        [JsonPropertyName("t")]
        public required string Text { get; set; }

        [JsonPropertyName("v")]
        public bool IsCorrect { get; set; }
    }
}
