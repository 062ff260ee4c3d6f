/*
 * Runs OnlineService.Ping and the login call against a BackendStub started in-process, watching
 * State and the static Events. The handlers are removed in finally because the events are static
 * and would otherwise collect calls from later tests.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Models;
using Milavo.OfflineApp.Services;

namespace Milavo.Tests.App;

public class OnlineServiceTests
{
    [Fact]
    public async Task Ping_GoesOnline_AnnouncesNewerVersionUnlessDownloading_AndGoesOfflineWhenStopped()
    {
        var current = Version.Parse(My.CurrVersion);
        var newer = new Version(current.Major + 1, 0, 0, 0).ToString();
        var changes = new List<bool>();
        var versions = new List<string>();
        EventHandler<bool> onOnlineChange = (_, isOnline) => changes.Add(isOnline);
        EventHandler<string> onNewVersion = (_, version) => versions.Add(version);
        State.IsOnline = false;
        // With a download running, the first ping must go online but announce nothing.
        State.IsDownloading = true;
        Events.OnlineChange += onOnlineChange;
        Events.NewVersion += onNewVersion;
        try
        {
            // The backend answers ping with the version passed to StartAsync.
            await using (await BackendStub.StartAsync(newer))
            {
                await OnlineService.Ping();
                Assert.True(State.IsOnline);
                Assert.Empty(versions);

                State.IsDownloading = false;
                await OnlineService.Ping();
                Assert.Equal(new[] { newer }, versions);
                // There is still only one OnlineChange, because the second ping found IsOnline
                // already true.
                Assert.Equal(new[] { true }, changes);
            }

            // After disposal no server answers, the ping call throws, and Ping sets IsOnline back
            // to false.
            await OnlineService.Ping();
            Assert.False(State.IsOnline);
            Assert.Equal(new[] { true, false }, changes);
        }
        finally
        {
            Events.OnlineChange -= onOnlineChange;
            Events.NewVersion -= onNewVersion;
        }
    }

    [Fact]
    public async Task Login_RightPairGivesTheAccount_WrongPasswordGivesTheMessage()
    {
        await using var backend = await BackendStub.StartAsync();

        var login = await My.RestApi.Login(new OfflineLoginReq(BackendStub.Email, BackendStub.Password));
        // "123456" is simply a password other than BackendStub.Password, so the server returns a
        // non-zero code and its message.
        var wrong = await My.RestApi.Login(new OfflineLoginReq(BackendStub.Email, "123456"));

        Assert.Equal(0, login.Code);
        Assert.Equal((BackendStub.AccountUid, "כהן", false), (login.Data!.Account!.Uid, login.Data.Account.LName, login.Data.Account.IsTrial));
        Assert.True(wrong.Code > 0);
        Assert.Equal("שם המשתמש או הסיסמה שגויים", wrong.Msg);
    }
}
