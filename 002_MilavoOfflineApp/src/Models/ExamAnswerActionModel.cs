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
		/// Get-only, so the timestamp is fixed at construction in Unix seconds; deserializing
		/// cannot overwrite it.
		/// </summary>
		[JsonPropertyName("c")]
		public long Created { get; } = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
