using Milavo.Grpc.OfflineData;
using Milavo.OfflineApp.Helpers;
using Milavo.OfflineApp.Services;
using System.IO;
using System.Threading;

namespace Milavo.OfflineApp.Common;

/// <summary>
/// Runs one file sync at a time for the current account's data: it downloads missing pictures,
/// videos and PDFs into the data folder and deletes top-level files that no user's content refers
/// to.
/// </summary>
public static class SyncService
{
    private static CancellationTokenSource? cancellationTokenSource;
    private static Downloader? downloader;
    private static bool isSyncing;

    public static void Init()
    {
        Events.CanSyncFilesChange += OnCanSyncChange;
        Events.AccountLogout += OnAccountLogout;
    }

    private static void OnAccountLogout(object? sender, EventArgs e)
    {
        downloader?.StopDownload();
        cancellationTokenSource?.Cancel();
    }
    /// <summary>
    /// async void, so any exception thrown outside the per-file try/catch goes unobserved by the
    /// event raiser. isSyncing is set only after the canSync check, so a second "true" during a
    /// running sync is ignored.
    /// </summary>
    private static async void OnCanSyncChange(object? sender, bool canSync)
    {
        if (!canSync)
        {
            cancellationTokenSource?.Cancel();
            return;
        }

        if (isSyncing)
            return;

        isSyncing = true;

        // A new token source is made for each sync. Earlier sources are replaced without disposal,
        // and logout or a "false" change only cancels the latest one.
        cancellationTokenSource = new();
        var cancelToken = cancellationTokenSource.Token;

        var root = new DirectoryInfo(My.DataFolder);
        root.Create();

        var download = new DirectoryInfo(My.AddToFolder(My.DataFolder, "temp", false));

        // Every top-level file starts out as a candidate for deletion, except the two data files
        // and .log, .exm and .trv files. queueFile() removes each file that is still referenced,
        // and whatever is left at the end gets deleted. Keys are lower-case so they can match
        // queueFile()'s lower-cased lookup.
        var redundant = root.GetFiles("*.*", SearchOption.TopDirectoryOnly)
                            .Where(file => !file.Name.Equals(My.FILE_DATA)
                                        && !file.Name.Equals(My.FILE_TRIVIA)
                                        && !file.Extension.ToLower().IsIn(".log", ".exm", ".trv"))
                            .ToDictionary(f => f.Name.ToLower(), f => f);
        // Zero-length files are treated as broken downloads. They are deleted right away so that
        // queueFile() sees them as missing and queues them again.
        while (redundant.Any(f => f.Value.Length == 0))
        {
            var bad = redundant.First(f => f.Value.Length == 0);
            bad.Value.Delete();
            redundant.Remove(bad.Key);
        }

        var pending = new Dictionary<string, string>();
        // Assumes the data, Users and each user's Videos, Articles and Courses are non-null. A
        // null list throws here, and isSyncing then stays true.
        foreach (var user in State.CurrData!.Users!)
        {
            foreach (var video in user.Videos!)
            {
                queueFile(video.Asset, "001.jpg", "p");
                queueFile(video.Asset, "main.zip", "mp4");
                // The article itself is never used. Any number of articles queues the same
                // main.pdf once, because queueFile() skips keys it has already seen. No articles
                // means no PDF.
                foreach (var article in video.Articles!)
                {
                    queueFile(video.Asset, "main.pdf", "pdf");
                }
            }

            foreach (var course in user.Courses!)
            {
                foreach (var video in course.Items.Where(x => x.Video != null).Select(x => x.Video!))
                {
                    queueFile(video.Asset, "001.jpg", "p");
                    queueFile(video.Asset, "main.zip", "mp4");
                }
            }
        }

        var progressArgs = new DownloadProgressChangedEventArgs();
        if (pending.Any())
        {
            progressArgs.TotalFiles = pending.Count;
            progressArgs.CurrFile = 1;
            Events.OnSyncingFiles(progressArgs);

            download?.Refresh();
            if (!download!.Exists)
            {
                download.Create();
            }

            downloader = new Downloader();
            downloader.DownloadStatusChanged += (_, args) =>
            {
            };
            downloader.DownloadProgressChanged += (a, args) =>
            {
                progressArgs.ProgressPercentage = args.ProgressPercentage;
                Events.OnSyncingFiles(progressArgs);
            };
            downloader.DownloadCompleted += (a, args) =>
            {
                progressArgs.ProgressPercentage = 100;
                Events.OnSyncingFiles(progressArgs);
            };

            // Files are ordered by file name, so all "001.jpg" pictures are downloaded before
            // "main.pdf" and "main.zip" entries.
            foreach (var kv in pending.OrderBy(x => Path.GetFileName(x.Key)))
            {
                // Cancellation is checked only between files. A file already in progress runs to
                // completion unless StopDownload interrupts it.
                if (cancelToken.IsCancellationRequested)
                    break;

                try
                {
                    var downloaded = false;
                    // A picture tries the downloader first, then Azure storage, and finally copies
                    // the bundled default picture. A failed picture still leaves a file in place,
                    // while a failed video or PDF leaves nothing and is queued again on the next
                    // sync.
                    if (kv.Key.EndsWith(".jpg"))
                    {
                        try
                        {
                            downloaded = await Task.Run(() => downloader.DownloadFile(kv.Key, kv.Value, download.FullName));
                        }
                        catch
                        {
                        }
                        if (!downloaded)
                        {
                            try
                            {
                                downloaded = await AzureStorageHelper.Download(kv.Key, kv.Value, download.FullName, cancelToken);
                            }
                            catch
                            {
                            }
                        }

                        if (!downloaded)
                        {
                            var defPic = My.AddToAppFolder(@"Resources\no-pic.jpg", false);
                            if (File.Exists(defPic))
                                File.Copy(defPic, kv.Value);
                        }
                    }
                    else
                    {
                        await Task.Run(() => downloader.DownloadFile(kv.Key, kv.Value, download.FullName));
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported to the server only if the sync was not cancelled, so a
                    // logout does not send a burst of reports. A report that cannot be sent is
                    // dropped, and the sync goes on.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        try
                        {
                            await My.GrpcClient!.ReportAsync(new()
                            {
                                AccountUid = State.CurrAccount!.Uid.ToString(),
                                Method = $"Sync.Download,{download.FullName}",
                                Msg = e.Message
                            });
                        }
                        catch
                        {
                        }
                    }
                }

                // The file counter advances whether the file succeeded or failed, so CurrFile ends
                // at TotalFiles + 1.
                progressArgs.CurrFile++;
                Events.OnSyncingFiles(progressArgs);
            }
        }

        // Delete redundant files
        if (redundant.Any() && !cancelToken.IsCancellationRequested)
        {
            var total = redundant.Count;
            var curr = 1;

            // Hebrew progress text reporting deletion of file curr out of total redundant files.
            // After the last deletion curr is total + 1.
            progressArgs.Msg = $"מוחק {curr} מתוך {total} קבצים מיותרים";
            Events.OnSyncingFiles(progressArgs);

            // A file that cannot be deleted now, open or locked, is left for the next sync.
            foreach (var file in redundant.Values)
            {
                try
                {
                    file.Delete();
                }
                catch
                {
                }
                curr++;
                progressArgs.Msg = $"מוחק {curr} מתוך {total} קבצים מיותרים";
                Events.OnSyncingFiles(progressArgs);
            }
        }

        download?.Refresh();
        // The final Hebrew "all lessons downloaded" message is sent even when the sync was
        // cancelled or some files failed.
        Events.OnSyncingFiles(new DownloadProgressChangedEventArgs
        {
            Msg = "כל השיעורים הורדו בהצלחה מנובה"
        });

        isSyncing = false;

        // Maps the remote asset path "videos\{asset}\{source}" to the local "{asset}.{targetExt}".
        // For example, asset "ab12" with "main.zip" becomes ab12.mp4. A file that already exists
        // is kept from deletion and is not downloaded again.
        void queueFile(string asset, string source, string targetExt)
        {
            var key = $"videos\\{asset}\\{source}";
            if (pending.ContainsKey(key))
                return;

            var path = Path.Combine(root.FullName, $"{asset}.{targetExt}");
            if (File.Exists(path))
            {
                redundant.Remove($"{asset.ToLower()}.{targetExt}");
                return;
            }

            pending.Add(key, path);
        }
    }
}
