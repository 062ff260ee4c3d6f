/*
 * Runs SyncService end to end against BackendStub: it signs in, fetches the account's data, then
 * raises CanSyncFilesChange and waits for the sync's closing message. It checks which files end up
 * in My.DataFolder, that a failed download is reported over gRPC, and that a backend which is down
 * does not stop the sync.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;

namespace Milavo.Tests.App;

public class SyncServiceTests
{
    [Fact]
    public async Task Sync_DownloadsLessonFiles_RefetchesEmptyOne_DeletesStray_AndReportsFailedDownload()
    {
        await using var backend = await BackendStub.StartAsync();
        State.IsOnline = true;
        var account = (await My.RestApi.Login(new OfflineLoginReq(BackendStub.Email, BackendStub.Password))).Data!.Account!;
        var data = (await My.RestApi.GetData(new OfflineDataReq { AccountUid = account.Uid })).Data!;
        // An asset the file store does not hold.
        data.Users![0].Videos!.Add(new Video { Id = 199, Asset = "missing", Title = "חסר", Articles = [] });
        // An empty a102.mp4 is already in place, and the sync must fetch it again, as the length
        // check below shows.
        File.WriteAllBytes(Path.Combine(My.DataFolder, "a102.mp4"), []);
        // No user refers to this .p file, so the sync must delete it.
        File.WriteAllText(Path.Combine(My.DataFolder, "stray.p"), "no user refers to it");

        var progress = await syncUntilFinished(account, data);

        // These are the data's own assets; each must end with a non-empty .p and .mp4.
        var lessons = new[] { "a101", "a102", "a103", "a104", "a105", "a106" };
        Assert.All(lessons, asset => Assert.True(new FileInfo(Path.Combine(My.DataFolder, $"{asset}.p")).Length > 0));
        Assert.All(lessons, asset => Assert.True(new FileInfo(Path.Combine(My.DataFolder, $"{asset}.mp4")).Length > 0));
        Assert.True(File.Exists(Path.Combine(My.DataFolder, "a101.pdf")));
        Assert.True(File.Exists(Path.Combine(My.DataFolder, "a104.pdf")));
        Assert.False(File.Exists(Path.Combine(My.DataFolder, "stray.p")));
        Assert.Contains(progress, p => p > 0);
        // The one missing asset gives a single report, whose method starts with Sync.Download and
        // whose message holds the 404.
        var report = Assert.Single(backend.Received.Reports);
        Assert.Equal(account.Uid.ToString(), report.AccountUid);
        Assert.StartsWith("Sync.Download", report.Method);
        Assert.Contains("404", report.Msg);
    }

    [Fact]
    public async Task Sync_WithTheBackendDown_GoesOnPastTheReportItCannotSend_AndFinishes()
    {
        State.IsOnline = true;

        await syncUntilFinished(new OfflineAuthAccount { Uid = Guid.NewGuid() }, new Data
        {
            HasCourse = true,
            Users = [new User { Id = 1, Videos = [new Video { Id = 1, Asset = "down1", Title = "חסר", Articles = [] }], Courses = [] }]
        });

        // No file appears, and reaching this line shows the sync finished even though its report
        // could not be sent.
        Assert.False(File.Exists(Path.Combine(My.DataFolder, "down1.mp4")));
    }

    /// <summary>
    /// Signs the account in with its data, starts a sync and waits for its closing message;
    /// returns the progress it reported.
    /// </summary>
    private static async Task<List<double>> syncUntilFinished(OfflineAuthAccount account, Data data)
    {
        var progress = new List<double>();
        // Completed from the handler when the closing message arrives; TrySetResult lets a
        // repeated message pass without throwing.
        var finished = new TaskCompletionSource();
        EventHandler<DownloadProgressChangedEventArgs> onSyncing = (_, args) =>
        {
            progress.Add(args.ProgressPercentage);
            if (args.Msg == "כל השיעורים הורדו בהצלחה מנובה")
                finished.TrySetResult();
        };
        Events.SyncingFiles += onSyncing;
        try
        {
            // The sync is started by OnCanSyncFilesChange once CanSync holds for the account and
            // data set here.
            SyncService.Init();
            State.CurrAccount = account;
            State.CurrData = data;
            Assert.True(State.CanSync);
            Events.OnCanSyncFilesChange();
            // A sync that never sends its closing message fails the test after 30 seconds with a
            // TimeoutException.
            await finished.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }
        finally
        {
            Events.SyncingFiles -= onSyncing;
            // Clearing the account and data leaves State empty for later tests, whatever the
            // outcome.
            State.CurrAccount = null;
            State.CurrData = null;
        }
        return progress;
    }
}
