/*
 * Downloads the installer for a new app version into a Milavo folder under the temp path and shows
 * its progress. It then starts a quiet msiexec install and shuts the app down. The constructor
 * marks State.IsDownloading and calls download_Tick at once. download_Tick stops the five-second
 * timer before each attempt and restarts it only when Download throws. Download streams the
 * response to disk and reports progress through a callback that updates Percent and PercentText.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Math = System.Math;

namespace Milavo.OfflineApp.ViewModels;

public class NewVersionViewModel : ViewModelBase
{
    private DispatcherTimer downloadTimer;


    public NewVersionViewModel(string newVersion)
    {
        State.IsDownloading = true;

        NewVersion = newVersion;
        OnPropertyChanged(nameof(NewVersion));

        downloadTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(5)
        };

        downloadTimer.Tick += download_Tick;
        download_Tick(null, null);
    }

    private async void download_Tick(object sender, EventArgs e)
    {
        downloadTimer.Stop();
        var mustStop = false;
        Func<long?, long, double?, bool> progressChanged = (totalDownloadSize, totalBytesRead, progressPercentage) =>
        {
            if (progressPercentage != null)
            {
                Percent = (int)Math.Round(progressPercentage.Value);
                OnPropertyChanged(nameof(Percent));
                PercentText = $"{Percent}%";
                OnPropertyChanged(nameof(PercentText));
            }

            // Once the rounded value reaches 100, for example from 99.6, the percent text is
            // replaced by the completion message.
            if (Percent == 100)
            {
                PercentText = "ההורדה הסתיימה בהצלחה";
                OnPropertyChanged(nameof(PercentText));
            }

            // mustStop stays false in this method, so the callback never asks Download to cancel.
            return mustStop;
        };

        var downloadUrl = My.FilesBase + "/Milavo.OfflineApp-" + NewVersion + ".msi";
        var tempFolder = Path.Combine(Path.GetTempPath(), "Milavo");
        if (!Directory.Exists(tempFolder))
        {
            Directory.CreateDirectory(tempFolder);
        }

        var filePath = Path.Combine(tempFolder, "Milavo.OfflineApp-" + NewVersion + ".msi");
        try
        {
            // Make sure the file isn't currently in use (ie Installer is running)
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        catch
        {
            // When the old file cannot be deleted, a GUID in the name gives a fresh path instead.
            filePath = Path.Combine(tempFolder, $"Milavo.OfflineApp-{NewVersion}-{Guid.NewGuid()}.msi");
        }
        try
        {
            await Download(downloadUrl, filePath, progressChanged);
        }
        catch (Exception)
        {
            // A failed download is tried again when downloadTimer ticks, five seconds later.
            downloadTimer.Start();
            return;
        }
        // This is reached only after a complete download. /qn runs the installer with no UI, /i
        // installs the given package, and ALLUSERS=1 requests a per-machine install.
        var proc = new Process();
        proc.StartInfo.FileName = "msiexec.exe";
        proc.StartInfo.ArgumentList.Add("/qn");
        proc.StartInfo.ArgumentList.Add("/i");
        proc.StartInfo.ArgumentList.Add(filePath);
        proc.StartInfo.ArgumentList.Add("ALLUSERS=1");
        proc.Start();
        // The app shuts down right after starting msiexec, without waiting for it to finish.
        Application.Current.Shutdown();
    }

    public string NewVersion { get; set; }
    public int Percent { get; set; }
    public string PercentText { get; set; }

    public async Task Download(string downloadUrl, string destinationFilePath,
        Func<long?, long, double?, bool> progressChanged)
    {
        // A one-day timeout keeps large downloads from being cut off by HttpClient's default
        // limit.
        using (var httpClient = new HttpClient { Timeout = TimeSpan.FromDays(1) })
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed rather
            // than buffered. EnsureSuccessStatusCode throws on a non-success status, which
            // download_Tick treats as a failed attempt.
            using (var response = await httpClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();

                // ContentLength is null when the server sends no length. Every reported percentage
                // is then null and Percent is not updated.
                var totalDownloadSize = response.Content.Headers.ContentLength;

                using (var contentStream = await response.Content.ReadAsStreamAsync())
                {
                    long totalBytesRead = 0L;
                    long readCount = 0L;
                    var buffer = new byte[8192];
                    var isMoreToRead = true;

                    using (var fileStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write,
                               FileShare.None, 8192, true))
                    {
                        do
                        {
                            var bytesRead = await contentStream.ReadAsync(buffer);

                            // At the end of the stream a final progress report is made. The
                            // continue then jumps to the loop test, which now ends the loop.
                            if (bytesRead == 0)
                            {
                                isMoreToRead = false;
                                if (progressChanged(totalDownloadSize, totalBytesRead,
                                        CalculatePercentage(totalDownloadSize, totalBytesRead)))
                                    throw new OperationCanceledException();
                                continue;
                            }

                            await fileStream.WriteAsync(buffer, 0, bytesRead);

                            totalBytesRead += bytesRead;
                            readCount += 1;

                            // Progress is reported on every 100th chunk. With full 8192-byte
                            // reads, that is every 819,200 bytes.
                            if (readCount % 100 == 0)
                                if (progressChanged(totalDownloadSize, totalBytesRead,
                                        CalculatePercentage(totalDownloadSize, totalBytesRead)))
                                    throw new OperationCanceledException();
                        } while (isMoreToRead);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the share read as a percentage rounded to two places, or null when the total is
    /// unknown. For example, 819,200 of 2,000,000 bytes gives 40.96.
    /// </summary>
    internal static double? CalculatePercentage(long? totalDownloadSize, long totalBytesRead)
    {
        return totalDownloadSize is null
            ? null
            : Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);
    }
}
