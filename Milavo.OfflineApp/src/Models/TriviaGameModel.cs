/*
 * Saves a trivia game as JSON in a file named from its Uid with a .trv extension, and deletes that
 * file on request. Uid and FilePath are left out of the JSON. The save records FilePath, and
 * DeleteFile does nothing until a save has set it or once the file is gone.
 */
using System;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using System.IO;
using System.Text.Json;
using Milavo.OfflineApp.Common;

namespace Milavo.OfflineApp.Models
{
	public class TriviaGameModel : TriviaGame
	{
		[JsonIgnore]
		public Guid Uid { get; set; } = Guid.NewGuid();
		[JsonIgnore]
		public string FilePath { get; set; } = string.Empty;

		public async Task SaveToFile(string folder)
		{
			FilePath = My.AddToFolder(folder, $"{Uid}.trv");
			Directory.CreateDirectory(folder);

			// Create truncates, so a shorter JSON written over a longer file leaves no stale bytes.
			using var fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			using var writer = new StreamWriter(fs);
			
			await writer.WriteAsync(this.ToJson());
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
