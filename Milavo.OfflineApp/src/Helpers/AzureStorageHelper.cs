/*
 * Downloads files over HTTP to local paths. Download streams the whole response into a
 * .downloading file in downloadFolder and only then moves it onto targetFilePath.
 * downloadFileWithRange instead appends to targetFilePath in a loop. After an interrupted response
 * it requests the remaining bytes with a Range header, until the stored count reaches the largest
 * Content-Length seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using Google.Protobuf.WellKnownTypes;
using System.Net.Http;

namespace Milavo.OfflineApp.Helpers
{
	public class AzureStorageHelper
	{
		public static async Task<bool> Download(string path, string targetFilePath, string downloadFolder, CancellationToken cancelToken = default)
		{
			var downloadingFileName = Path.Combine(downloadFolder, Path.GetFileName(targetFilePath) + ".downloading");

			using var httpClient = new HttpClient();
			using var streamToReadFrom = await httpClient.GetStreamAsync(path, cancelToken);

			using var fs = File.Create(downloadingFileName);
			await streamToReadFrom.CopyToAsync(fs, cancelToken);
			// The handle is closed before the move, because an open file cannot be moved.
			fs.Close();

			// An existing targetFilePath is overwritten.
			File.Move(downloadingFileName, targetFilePath, true);
			return true;
		}

		private static bool downloadFileWithRange(string url, string targetFilePath)
		{
			if (File.Exists(targetFilePath))
			{
				File.Delete(targetFilePath);
			}
			Int64 filePosition = 0;
			Int64 fileLength = 0;

			var bytesDownloaded = 0L;

			while (fileLength == 0 || filePosition < fileLength)
			{
				var request = (HttpWebRequest)WebRequest.Create(url);

				// The first request asks for the whole file and later ones resume from
				// filePosition. For example, after 4096 bytes have arrived, the next request asks
				// for byte 4096 onward.
				if (filePosition > 0)
				{
					request.AddRange(filePosition);
				}

				var response = request.GetResponse();

				// A ranged response reports only the remaining length, which is smaller, so the
				// largest value, the full size, is kept as the total.
				if (response.ContentLength > fileLength)
				{
					fileLength = response.ContentLength;
				}

				response.GetResponseStream();

				bytesDownloaded = 0;

				try
				{
					using (var responseStream = response.GetResponseStream())
					using (var fs = new FileStream(targetFilePath, FileMode.Append))
					{
						var buffer = new byte[4096];
						int bytesRead;

						while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							filePosition += bytesRead;
							bytesDownloaded += bytesRead;
							fs.Write(buffer, 0, bytesRead);
						}
						Console.WriteLine("Got bytes: {0}", bytesDownloaded);
					}
				}
				catch (Exception)
				{
					Console.WriteLine("Got bytes: {0}", bytesDownloaded);
					continue;
				}
			}
			return (fileLength == filePosition);
		}
	}
}
