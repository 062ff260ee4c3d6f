using System.IO.Compression;
using Milavo.OfflineApp.Common;

namespace Milavo.OfflineApp.Services;

/// <summary>
/// Fetches files from the file store (My.FilesBase) one at a time, into a download folder first,
/// so that an interrupted transfer never leaves a partial file under the target name.
/// </summary>
public class Downloader
{
    private static readonly HttpClient client = new();
    private CancellationTokenSource? cancellation;

    /// <summary>
    /// True when a transfer starts, false when it ends.
    /// </summary>
    public event EventHandler<bool>? DownloadStatusChanged;
    public event EventHandler<DownloadProgressChangedEventArgs>? DownloadProgressChanged;
    public event EventHandler? DownloadCompleted;

    /// <summary>
    /// Downloads key ("videos\{asset}\{file}") to targetPath: a zip has its entry extracted there,
    /// any other file is moved there. A failed request throws; returns true when the target is in
    /// place.
    /// </summary>
    public async Task<bool> DownloadFile(string key, string targetPath, string downloadFolder)
    {
        cancellation = new CancellationTokenSource();
        var cancelToken = cancellation.Token;
        var downloadPath = Path.Combine(downloadFolder, Path.GetFileName(targetPath) + ".downloading");

        DownloadStatusChanged?.Invoke(this, true);
        try
        {
            using (var response = await client.GetAsync($"{My.FilesBase}/{key.Replace('\\', '/')}", HttpCompletionOption.ResponseHeadersRead, cancelToken))
            {
                response.EnsureSuccessStatusCode();
                var total = response.Content.Headers.ContentLength;

                await using var source = await response.Content.ReadAsStreamAsync(cancelToken);
                await using var target = File.Create(downloadPath);
                var buffer = new byte[81920];
                long read = 0;
                int count, lastPercent = 0;

                while ((count = await source.ReadAsync(buffer, cancelToken)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, count), cancelToken);
                    read += count;
                    var percent = total > 0 ? (int)(read * 100 / total.Value) : 0;
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs { ProgressPercentage = percent });
                    }
                }
            }

            var file = downloadPath;
            if (key.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                file = downloadPath + ".entry";
                using (var zip = ZipFile.OpenRead(downloadPath))
                {
                    zip.Entries.First(e => e.Name.HasValue()).ExtractToFile(file, true);
                }
                File.Delete(downloadPath);
            }

            File.Move(file, targetPath, true);
            DownloadCompleted?.Invoke(this, EventArgs.Empty);
            return File.Exists(targetPath);
        }
        finally
        {
            DownloadStatusChanged?.Invoke(this, false);
        }
    }

    /// <summary>
    /// Cancels the transfer in progress; DownloadFile then throws OperationCanceledException.
    /// </summary>
    public void StopDownload()
    {
        cancellation?.Cancel();
    }
}
