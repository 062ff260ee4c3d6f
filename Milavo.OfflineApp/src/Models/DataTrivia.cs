/*
 * Models the trivia data and the games played on it. DataTrivia holds the settings, the subjects
 * with their questions and answers, per-user scores and a top-ten list. TriviaGame records one
 * played game with an entry per question. Many properties use one- to three-letter JSON names. The
 * properties marked JsonIgnore are never read from JSON, so the code that loads the data must fill
 * them itself.
 */
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models
{
    public class DataTrivia
    {
        public string? Desc { get; set; }
        public TriviaSettings? Settings { get; set; }
        public List<TriviaSubject>? Subjects { get; set; }
        public TriviaScores? Scores { get; set; }
        public List<TriviaTop10>? Top10 { get; set; }

        /// <summary>
        /// QSecs reads the JSON key "t". Each BonusSettings pairs a Time ("t") with a Bonus ("b").
        /// </summary>
        public class TriviaSettings
        {
            [JsonPropertyName("t")]
            public int QSecs { get; set; }
            public BonusSettings B1 { get; set; }
            public BonusSettings B2 { get; set; }

            public class BonusSettings
            {
                [JsonPropertyName("t")]
                public int Time { get; set; }
                [JsonPropertyName("b")]
                public int Bonus { get; set; }
            }
        }
    }

    public class TriviaSubject
    {
        public int ID { get; set; }
        public string Name { get; set; }

        [JsonPropertyName("qs")]
        public List<TriviaQ> Qs { get; set; }
    }

    public class TriviaQ
    {
        public int ID { get; set; }

        /// <summary>
        /// Not in the JSON, so it stays null after loading until it is copied from the owning
        /// TriviaSubject.
        /// </summary>
        [JsonIgnore]
        public string Subject { get; set; }
        public string Q { get; set; }
        public string Q2 { get; set; }

        [JsonPropertyName("as")]
        public List<TriviaAnswerInfo> Answers { get; set; }

        public class TriviaAnswerInfo
        {
            [JsonPropertyName("t")]
            public string Text { get; set; }
            [JsonPropertyName("v")]
            public bool IsCorrect { get; set; }
        }
    }

    public class TriviaScores
    {
        public List<UserStats>? Users { get; set; }

        /// <summary>
        /// Shared by per-user totals and per-subject scores. Score maps to "s" and Position to "p".
        /// </summary>
        public class ScoreBase
        {
            [JsonPropertyName("s")]
            public float Score { get; set; }
            [JsonPropertyName("p")]
            public int Position { get; set; }

            /// <summary>
            /// A score of zero or less shows as "-". Otherwise it keeps at most two decimals, so
            /// 12.5 gives "12.5", 7 gives "7" and 3.456 gives "3.46".
            /// </summary>
            [JsonIgnore]
            public string ScoreStr => Score > 0 ? $"{Score:0.##}" : "-";

            /// <summary>
            /// A position of zero or less shows as "-", so 0 stands for "no position".
            /// </summary>
            [JsonIgnore]
            public string PositionStr => Position > 0 ? $"{Position:0}" : "-";
        }

        public class UserStats : ScoreBase
        {
            public int UserID { get; set; }

            /// <summary>
            /// Holds one entry per subject, keyed in JSON by "per".
            /// </summary>
            [JsonPropertyName("per")]
            public List<UserScore>? ScorePerSubject { get; set; }
        }

        public class UserScore : ScoreBase
        {
            [JsonPropertyName("sid")]
            public int SubjectID { get; set; }

            /// <summary>
            /// Only SubjectID ("sid") comes from the JSON. The subject name has to be filled in
            /// afterwards.
            /// </summary>
            [JsonIgnore]
            public string? Subject { get; set; }
        }
    }

    public class TriviaTop10
    {
        public int Rnk { get; set; }
        public string Name { get; set; }
        public float Score { get; set; }

        /// <summary>
        /// Uses the same display rule as ScoreBase.ScoreStr: "-" for zero or less, otherwise up to
        /// two decimals.
        /// </summary>
        [JsonIgnore]
        public string ScoreStr => Score > 0 ? $"{Score:0.##}" : "-";
    }

    public class TriviaGame
    {
        [JsonPropertyName("a")]
        public Guid AccountUid { get; set; }

        [JsonPropertyName("u")]
        public int UserID { get; set; }

        [JsonPropertyName("c")]
        public long Created { get; set; }

        /// <summary>
        /// Starts as an empty list, so answers can be added without a null check.
        /// </summary>
        [JsonPropertyName("as")]
        public List<UserTriviaA> Answers { get; set; } = [];

        [JsonPropertyName("s")]
        public int Score { get; set; }

        [JsonPropertyName("b")]
        public int Bonus { get; set; }

        public class UserTriviaA
        {
            [JsonPropertyName("qid")]
            public int TriviaQID { get; set; }

            [JsonPropertyName("a")]
            public bool HasAnswered { get; set; }

            [JsonPropertyName("c")]
            public bool IsCorrect { get; set; }

            [JsonPropertyName("at")]
            public int AnswerTime { get; set; }

            /// <summary>
            /// TriviaHelps members take the values 0, 1 and 2 in declared order, with none first.
            /// </summary>
            [JsonPropertyName("h")]
            public TriviaHelps Helps { get; set; }

            [JsonPropertyName("s")]
            public int Score { get; set; }

            [JsonPropertyName("b")]
            public int Bonus { get; set; }

            /// <summary>
            /// Runtime-only links to the question and the chosen answer. They are not serialized
            /// and must be set again after loading.
            /// </summary>
            [JsonIgnore]
            public TriviaQ? Question { get; set; }

            [JsonIgnore]
            public TriviaQ.TriviaAnswerInfo? SelectedAnswer { get; set; }
        }

        public enum TriviaHelps
        {
            none,
            _5050,
            ShowMe
        }
    }
}
