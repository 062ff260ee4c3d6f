/*
 * Tracks one viewing session of a video and keeps, for retry, each action whose immediate upload
 * fails. AddEntry updates position and duration, then uploads a single entry on a pool thread;
 * only failed entries reach Logs. SaveToFile writes the model, Logs included, as JSON to a file
 * named from Session with a .log extension, and DeleteFile removes it. logsLock keeps the add to
 * Logs from overlapping the JSON snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using Milavo.OfflineApp.Common;
using Grpc.Net.Client;
using System.Text.Json;
using System.Security.Policy;
using System.IO;
using static Milavo.OfflineApp.Services.State;

namespace Milavo.OfflineApp.Models
{
	public class ViewActionModel
	{
		[JsonPropertyName("a")]
		public Guid AccountUid { get; set; }

		[JsonPropertyName("u")]
		public int UserID { get; set; }

		[JsonPropertyName("v")]
		public int VideoID { get; set; }

		[JsonPropertyName("s")]
		public string Session { get; set; }

		[JsonPropertyName("p")]
		public double LastPosition { get; set; }

		[JsonPropertyName("d")]
		public int Duration { get; set; }

		[JsonPropertyName("l")]
		public List<ViewActionEntry>? Logs { get; set; } = new List<ViewActionEntry>();

		[JsonIgnore]
		public string FilePath { get; set; } = string.Empty;

		// Guards Logs between AddEntry on pool threads and SaveToFile.
		private readonly object logsLock = new();

		/// <summary>
		/// Created is stamped in Unix milliseconds when the entry is built, so an entry sent later
		/// still carries the time the action happened.
		/// </summary>
		public record ViewActionEntry(ViewActionTypes ActionID, float Position)
		{
			public long Created { get; init; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

			public OfflineViewActionReq ToRequest(ViewActionModel parent)
				=> new OfflineViewActionReq
				{
					AccountUid = parent.AccountUid,
					UserID = parent.UserID,
					VideoID = parent.VideoID,
					SessionID = parent.Session,
					ActionID = (int)this.ActionID,
					Position = this.Position,
					Duration = parent.Duration,
					Created = this.Created
				};
		}

		public void AddEntry(ViewActionTypes actionID, float position, double durationMs)
		{
			// Returns before the upload finishes, so the caller learns neither whether the entry
			// was sent nor whether it was queued.
			Task.Run(async () =>
			{
				var entry = new ViewActionEntry(actionID, position);

				if (actionID == ViewActionTypes.LastPosition)
					LastPosition = position;

				// Duration is kept in whole seconds, rounded down: 125900 ms gives 125.
				Duration = (int)Math.Floor(durationMs / 1000d);

				var sucsess = await VideoLog.Upload(entry.ToRequest(this));

				// Runs on a pool thread, so the add takes the lock; UploadOrSave reads a copy of Logs.
				if (!sucsess)
					lock (logsLock)
						Logs.Add(entry);
			});
		}

		public async Task SaveToFile(string folder)
		{
			FilePath = My.AddToFolder(folder, Session + ".log");
			Directory.CreateDirectory(folder);

			string json;
			lock (logsLock)
				json = this.ToJson();

			// Create truncates, so a shorter write leaves no old trailing bytes.
			using var fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			using var writer = new StreamWriter(fs);
			await writer.WriteAsync(json);
		}

		public void DeleteFile()
		{
			if (FilePath.IsEmpty()) return;
			if (!File.Exists(FilePath)) return;

			File.Delete(FilePath);
			FilePath = string.Empty;
		}
	}
}
