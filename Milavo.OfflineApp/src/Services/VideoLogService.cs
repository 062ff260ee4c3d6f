using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Microsoft.AspNetCore.SignalR.Client;

namespace Milavo.OfflineApp.Services;

public class VideoLogService
{
    List<ViewActionModel> list;
    DirectoryInfo dir;

    public VideoLogService()
    {
        list = new List<ViewActionModel>();
        // Each pending session is one "*.log" file in the logs folder under DataFolder; the folder
        // is created here if it is absent.
        dir = new DirectoryInfo(My.AddToFolder(My.DataFolder, "logs", validate: true));
        foreach (var file in dir.GetFiles("*.log"))
        {
            var item = File.ReadAllText(file.FullName).JsonTo<ViewActionModel>();
            // FilePath marks a session as stored on disk, so connected() only re-sends these.
            item.FilePath = file.FullName;
            list.Add(item);
        }

        // connect is async void and not awaited, so the constructor returns before the hub is up
        // and Upload falls back to the REST API until then.
        connect();
    }

    HubConnection connection;

    async void connect()
    {
        connection = new HubConnectionBuilder()
                                .WithAutomaticReconnect()
                                .WithUrl($"{My.ApiUrl}/video-hub", o =>
                                {
                                })
                                .Build();

        // Stored logs are flushed once the first StartAsync succeeds and again on each reconnect.
        connection.Reconnected += connected;

        try
        {
            // A failed start is only logged, with no retry here, so later uploads go through the
            // REST API.
            await connection.StartAsync();
            await connected(connection.ConnectionId);
        }
        catch (Exception ex)
        {

            System.Console.WriteLine(ex.Message);
        }


    }

    async Task connected(string arg)
    {
        // A copy, since a session closed while an upload is awaited joins the list.
        var lst = list.Where(x => x.FilePath.HasValue()).ToList();
        foreach (var item in lst)
        {
            await UploadOrSave(item, false);
        }

    }

    public ViewActionModel OpenSession(Guid accountUid, int userID, int videoID)
    {
        return new ViewActionModel()
        {
            AccountUid = accountUid,
            UserID = userID,
            VideoID = videoID,
            Session = Guid.NewGuid().ToString("N")
        };
    }

    async Task<bool> UploadViaRestApi(OfflineViewActionReq payload, string hubErrorMsg)
    {
        // HubError travels with the payload so the server sees why the hub was bypassed, either
        // "disconnected" or the hub exception message.
        payload.HubError = hubErrorMsg;

        try
        {
            await My.RestApi.LogVideoEvent(payload);
            return true;

        }
        catch (Exception apiEx)
        {
            Console.WriteLine($"Failed to log view event.\r\nhubError: {hubErrorMsg};\r\napiErr: {apiEx.Message}");
            return false;
        }
    }

    public async Task<bool> Upload(OfflineViewActionReq payload)
    {
        // Any state other than Connected, including Connecting and Reconnecting, goes straight to
        // the REST API instead of waiting.
        if (connection.State != HubConnectionState.Connected)
        {
            //Try to update via the RestApi if the SignalR connection is broken.
            return await UploadViaRestApi(payload, "disconnected");
        }

        try
        {
            await connection.InvokeAsync("LogVideoEvent", payload);
            return true;

        }
        catch (Exception hubEx)
        {
            //we try again but through the rest api.
            return await UploadViaRestApi(payload, hubEx.Message);
        }
    }

    public async Task UploadOrSave(ViewActionModel item, bool saveIfClosed = true)
    {
        // Collects only the entries that failed on both hub and REST, so a retry never re-sends
        // ones already logged.
        var failed = new List<ViewActionModel.ViewActionEntry>();

        foreach (var log in item.Logs.ToList())
        {
            if (!await Upload(log.ToRequest(item)))
            {
                failed.Add(log);
            }
        }

        // Logs is replaced before saving so the file holds just the unsent entries.
        item.Logs = failed;

        // With no failed entries the session file is removed, otherwise it is rewritten with the
        // remainder.
        if (failed.Any())
        {
            await item.SaveToFile(dir.FullName);
        }
        else
        {
            item.DeleteFile();
        }

        // With the default true the item is saved again even when every entry was sent and its
        // file just deleted, so it counts toward the daily limit; it joins list only once.
        if (saveIfClosed)
        {
            await item.SaveToFile(dir.FullName);
            if (!list.Contains(item))
                list.Add(item);
        }
    }

    /// <summary>
    /// user can view only next video if he didn't pass his limitation.
    /// or if he already view the next video before, in this case he can watch it.
    /// </summary>
    public bool CanViewNext(User user, Models.Video nextVideo)
    {
        // Only sessions held in list count toward the limit, both unsent ones and those kept since
        // startup.
        IEnumerable<ViewActionModel> lst = list.Where(x => x.UserID == user.Id);

        switch (user.Limit.Unit)
        {
            case LimitInfo.LimitUnits.Minutes:
                var limit = TimeSpan.FromMinutes(user.Limit.Value);
                int currViewTime = lst.Sum(x => x.Duration);

                // DailyUsage counts toward the limit only when the last sync happened today; older
                // usage belongs to another day.
                if (State.LastSync.Date == DateTime.Today)
                {
                    //{0001} is the last time state was updated dosnt mean he watched this today.
                    currViewTime += State.CurrUser.DailyUsage?.Sum(x => x.DurationSecs) ?? 0;
                }

                // Durations are in seconds, e.g. 1500 s used plus a 400 s video gives 1900 s,
                // under a 40 min (2400 s) limit, so viewing is allowed.
                var nextVideoTime = TimeSpan.FromSeconds(currViewTime + nextVideo.DurationSecs);
                // The comparison is strict, so reaching the limit exactly is refused.
                return nextVideoTime < limit;

            case LimitInfo.LimitUnits.Videos:

                int count = lst.Count();

                if (State.LastSync.Date == DateTime.Today)
                {
                    //{0001} is the last time state was updated dosnt mean he watched this today.
                    count += State.CurrUser.DailyUsage?.Count ?? 0;
                }

                // Over the count limit, a video already in a local session is still allowed, and
                // otherwise one listed in today's DailyUsage.
                if (count >= user.Limit.Value && !lst.Any(x => x.VideoID == nextVideo.Id))
                {
                    //exceed viewing.
                    return State.CurrUser.DailyUsage?.Any(x => x.VideoID == nextVideo.Id) ?? false;
                }

                return true;

            default:
                break;
        }

        // Unknown limit units put no restriction on viewing.
        return true;
    }
}
