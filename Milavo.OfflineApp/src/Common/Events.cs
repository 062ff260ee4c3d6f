/*
 * Static events carry app-wide changes between services and view models. Each On method raises its
 * event with a null sender, so handlers must not rely on the sender. The online, account login,
 * account logout and profile sync raisers first raise CanSyncFilesChange, since each of these can
 * alter State.CanSync.
 */
using Milavo.OfflineApp.Services;

namespace Milavo.OfflineApp.Common;

public static class Events
{
    public static event EventHandler<bool> OnlineChange;
    public static event EventHandler<string> NewVersion;
    public static event EventHandler AccountLogin;
    public static event EventHandler AccountLogout;
    public static event EventHandler UserLogin;
    public static event EventHandler UserLogout;
    public static event EventHandler DisplayModeChange;
    public static event EventHandler<bool> CanSyncFilesChange;
    public static event EventHandler SyncedProfile;
    public static event EventHandler<DownloadProgressChangedEventArgs> SyncingFiles;

    public static void OnOnlineChange()
    {
        OnCanSyncFilesChange();
        // The bool handlers get is read from State.IsOnline at raise time, so callers must update
        // State before calling.
        OnlineChange?.Invoke(null, State.IsOnline);
    }
    public static void OnNewVersion(string newVersion) => NewVersion?.Invoke(null, newVersion);

    public static void OnAccountLogin()
    {
        OnCanSyncFilesChange();
        AccountLogin?.Invoke(null, EventArgs.Empty);
    }

    public static void OnAccountLogout()
    {
        OnCanSyncFilesChange();
        // Sends null progress args, so SyncingFiles handlers must accept null.
        OnSyncingFiles(null);
        AccountLogout?.Invoke(null, EventArgs.Empty);
    }

    public static void OnUserLogin() => UserLogin?.Invoke(null, EventArgs.Empty);
    public static void OnUserLogout() => UserLogout?.Invoke(null, EventArgs.Empty);
    public static void OnDisplayModeChange() => DisplayModeChange?.Invoke(null, EventArgs.Empty);
    /// <summary>
    /// State.CanSync is read when the event is raised, not when handlers subscribe.
    /// </summary>
    public static void OnCanSyncFilesChange() => CanSyncFilesChange?.Invoke(null, State.CanSync);
    public static void OnSyncedProfile()
    {
        OnCanSyncFilesChange();
        SyncedProfile?.Invoke(null, EventArgs.Empty);
    }
    public static void OnSyncingFiles(DownloadProgressChangedEventArgs args) => SyncingFiles?.Invoke(null, args);
}
