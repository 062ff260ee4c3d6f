using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models
{
	public class ExamAnswerActionModel
	{
		[JsonPropertyName("q")]
		public int QuestionID { get; set; }

		[JsonPropertyName("v")]
		public bool IsCorrect { get; set; }

		/// <summary>
		/// Init-only, so the timestamp is fixed at construction in Unix seconds, or read back from
		/// its file.
		/// </summary>
		[JsonPropertyName("c")]
		public long Created { get; init; } = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
