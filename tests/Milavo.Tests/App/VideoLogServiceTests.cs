/*
 * Tests how the offline app's video log service decides whether a user may watch the next video,
 * and how it keeps, reloads and uploads viewing sessions. Each test builds a user and videos with
 * the helpers, saves sessions into the shared logs folder, sets the shared State (current user,
 * last sync time), then builds a new service that works from what is on file. Tests that need the
 * backend start the stub on the run's API address and wait with TestSetup.Until for work the
 * service does in the background.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;

namespace Milavo.Tests.App;

public class VideoLogServiceTests
{
    private static readonly Random random = new();

    /// <summary>
    /// Each call draws a new random Id, so sessions saved in the shared logs folder under other
    /// tests' users are not this user's.
    /// </summary>
    private static User user(string limit, params UserDailyView[] dailyUsage) =>
        new() { Id = random.Next(1000, int.MaxValue), Name = "נועה", Limit = new LimitInfo(limit), DailyUsage = dailyUsage.ToList() };

    private static Video video(int id, int durationSecs) => new() { Id = id, Asset = $"asset{id}", Title = "שיעור", DurationSecs = durationSecs };

    /// <summary>
    /// A kept session of the user's, on file as the service keeps it, and a new service that
    /// loads it.
    /// </summary>
    private static async Task<VideoLogService> withSession(User user, int videoID, int durationSecs)
    {
        // The session is opened on a throwaway service only to be written to file; the returned
        // service is a new one, built after the user is made current.
        var session = new VideoLogService().OpenSession(Guid.NewGuid(), user.Id, videoID);
        session.Duration = durationSecs;
        await session.SaveToFile(TestSetup.LogsFolder);
        State.CurrUser = user;
        return new VideoLogService();
    }

    [Fact]
    public async Task MinutesLimit_CountsSessionsAndTodaysUsage_RefusedAtExactlyTheLimit()
    {
        var child = user("10M", new UserDailyView { VideoID = 1, DurationSecs = 200 });
        var service = await withSession(child, 2, 300);

        // With "10M" the limit is 600 seconds: 200 of today's usage plus the 300-second session
        // make 500, so 99 more gives 599 and is allowed, while 100 gives 600 and is refused.
        State.LastSync = DateTime.Now;
        Assert.True(service.CanViewNext(child, video(3, 99)));
        Assert.False(service.CanViewNext(child, video(3, 100)));

        // Usage from a sync of another day is not today's.
        State.LastSync = DateTime.Today.AddDays(-1);
        // Only the 300-second session counts now: 299 more gives 599 (allowed), 300 gives 600
        // (refused).
        Assert.True(service.CanViewNext(child, video(3, 299)));
        Assert.False(service.CanViewNext(child, video(3, 300)));
    }

    [Fact]
    public async Task VideosLimit_RefusesNewVideo_AllowsOneAlreadySeenToday()
    {
        // Video 6 from today's usage and video 5 from the session make two videos, so with "2V" a
        // third one (7) is refused while either of those two may be watched again.
        var child = user("2V", new UserDailyView { VideoID = 6, DurationSecs = 60 });
        var service = await withSession(child, 5, 60);
        State.LastSync = DateTime.Now;

        Assert.False(service.CanViewNext(child, video(7, 60)));
        Assert.True(service.CanViewNext(child, video(5, 60)));
        Assert.True(service.CanViewNext(child, video(6, 60)));

        var free = user("X");
        State.CurrUser = free;
        Assert.True(service.CanViewNext(free, video(7, 60)));
    }

    [Fact]
    public async Task SessionWhoseUploadFails_IsKeptWithItsEntries_AndCountsAfterReload()
    {
        var child = user("10M");
        var service = new VideoLogService();
        var session = service.OpenSession(Guid.NewGuid(), child.Id, 4);
        session.Duration = 600;
        session.Logs!.Add(new ViewActionModel.ViewActionEntry(ViewActionTypes.Play, 0));
        session.Logs.Add(new ViewActionModel.ViewActionEntry(ViewActionTypes.Pause, 12.5f));

        // Nothing listens on the API address here, so the upload fails and the session is written
        // to its .log file in the logs folder.
        await service.UploadOrSave(session);

        var file = Path.Combine(TestSetup.LogsFolder, session.Session + ".log");
        var kept = File.ReadAllText(file).JsonTo<ViewActionModel>();
        Assert.Equal(new[] { ViewActionTypes.Play, ViewActionTypes.Pause }, kept.Logs!.Select(x => x.ActionID));
        Assert.Equal(12.5f, kept.Logs[1].Position);
        // Saved again with less: the file holds only the new JSON.
        session.Logs.RemoveAt(1);
        await session.SaveToFile(TestSetup.LogsFolder);
        Assert.Single(File.ReadAllText(file).JsonTo<ViewActionModel>().Logs!);
        State.CurrUser = child;
        State.LastSync = DateTime.Now;
        // The kept 600-second session alone reaches the 10-minute limit after reload, so even a
        // one-second video is refused.
        Assert.False(new VideoLogService().CanViewNext(child, video(8, 1)));
    }

    [Fact]
    public async Task Upload_GoesThroughTheHubWhenConnected_AndRestWithHubErrorWhenNot()
    {
        // Started while the backend is down: its hub connection fails, which it writes out.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        VideoLogService disconnected;
        try
        {
            disconnected = new VideoLogService();
            await TestSetup.Until(() => output.ToString().Length > 0);
        }
        finally
        {
            Console.SetOut(console);
        }

        await using var backend = await BackendStub.StartAsync();
        var connected = new VideoLogService();
        // The hub connection sits in a private field; the test waits until it reports Connected.
        await TestSetup.Until(() => TestSetup.Field<HubConnection>(connected, "connection").State == HubConnectionState.Connected);

        // The stub records which way each upload came; the service without a hub goes by REST and
        // sends "disconnected" as hubError, the connected one goes by the hub with no hubError.
        Assert.True(await disconnected.Upload(new OfflineViewActionReq { AccountUid = BackendStub.AccountUid, UserID = 1, SessionID = "via-rest" }));
        Assert.True(await connected.Upload(new OfflineViewActionReq { AccountUid = BackendStub.AccountUid, UserID = 1, SessionID = "via-hub" }));

        var logs = backend.Received.ViewLogs.ToDictionary(x => (string)x.Payload["sessionID"]!);
        Assert.Equal(("rest", "disconnected"), (logs["via-rest"].Via, (string)logs["via-rest"].Payload["hubError"]));
        Assert.Equal(("hub", null), (logs["via-hub"].Via, (string)logs["via-hub"].Payload["hubError"]));
    }

    [Fact]
    public async Task StoredSession_IsSentWithItsTimesOnFirstConnect_AndAClosedSessionIsListedOnce()
    {
        var stored = new VideoLogService().OpenSession(BackendStub.AccountUid, 1, 4);
        var entry = new ViewActionModel.ViewActionEntry(ViewActionTypes.Play, 3);
        stored.Logs!.Add(entry);
        await stored.SaveToFile(TestSetup.LogsFolder);
        await Task.Delay(50);

        await using var backend = await BackendStub.StartAsync();
        var service = new VideoLogService();
        // The new service sends the stored session on connecting; the test waits until the stub
        // has it.
        await TestSetup.Until(() => backend.Received.ViewLogs.Any(x => (string)x.Payload["sessionID"]! == stored.Session));

        // The entry's Created time reaches the backend as it was kept in the file.
        Assert.Equal(entry.Created, (long)backend.Received.ViewLogs.Single(x => (string)x.Payload["sessionID"]! == stored.Session).Payload["created"]!);
        await TestSetup.Until(() => !File.Exists(stored.FilePath));
        var closed = service.OpenSession(BackendStub.AccountUid, 1, 5);
        // Uploading the same closed session twice leaves it only once in the service's private
        // list.
        await service.UploadOrSave(closed);
        await service.UploadOrSave(closed);
        Assert.Single(TestSetup.Field<List<ViewActionModel>>(service, "list"), x => x == closed);
        closed.DeleteFile();
    }
}
