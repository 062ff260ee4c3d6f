/*
 * Feeds the footer bar with online status text, last sync time, file download progress and the app
 * version. Four Events subscriptions turn app-wide notifications into property change
 * notifications, and Dispose removes all four. A new-version event also opens the update modal by
 * assigning State.CurrModal. That NewVersionViewModel starts downloading as soon as it is built.
 */
using System;
using System.Windows.Input;
using Milavo.OfflineApp.Commands;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Math = System.Math;

namespace Milavo.OfflineApp.ViewModels;

public class FooterViewModel : ViewModelBase
{
    public FooterViewModel()
    {
        Events.OnlineChange += OnOnlineChange;
        Events.SyncedProfile += OnSyncedProfile;
        Events.SyncingFiles += OnSyncingFiles;
        Events.NewVersion += OnNewVersion;

        Version = "גרסה: " + My.CurrVersion;

        EmailCommand = new OpenUrlCommand();
    }

    private void OnOnlineChange(object sender, bool isOnline)
    {
        // These string names must match IsOnlineText and CanSync exactly, because both properties
        // read State live and have no backing fields to set.
        OnPropertyChanged("IsOnlineText");
        OnPropertyChanged("CanSync");
    }

    private void OnSyncedProfile(object sender, EventArgs e)
    {
        OnPropertyChanged("LastSync");
    }

    private void OnSyncingFiles(object sender, DownloadProgressChangedEventArgs args)
    {
        // A null args value marks the end of syncing, so the message, the bar and the percent are
        // reset together.
        if (args == null)
        {
            //finished syncing
            DownloadMsg = "";
            OnPropertyChanged(nameof(DownloadMsg));
            DisplayDownloadProgressBar = false;
            OnPropertyChanged(nameof(DisplayDownloadProgressBar));
            DownloadPercent = 0;
            OnPropertyChanged(nameof(DownloadPercent));
            return;
        }

        if (args.DisplayMsg.HasValue() && args.DisplayMsg != DownloadMsg)
        {
            DownloadMsg = args.DisplayMsg;
            OnPropertyChanged(nameof(DownloadMsg));
        }

        // The bar is shown exactly while the reported percentage is above zero. A zero or negative
        // value hides it and leaves DownloadPercent as it was.
        if (DisplayDownloadProgressBar != args.ProgressPercentage > 0)
        {
            DisplayDownloadProgressBar = args.ProgressPercentage > 0;
            OnPropertyChanged(nameof(DisplayDownloadProgressBar));
        }

        if (args.ProgressPercentage > 0
            && DownloadPercent != (int)Math.Round(args.ProgressPercentage))
        {
            // Math.Round uses banker's rounding here, so 42.6 gives 43 and 42.5 gives 42.
            DownloadPercent = (int)Math.Round(args.ProgressPercentage);
            OnPropertyChanged(nameof(DownloadPercent));
        }
    }

    private void OnNewVersion(object sender, string e)
    {
        NewVersion = "גרסה חדשה: " + e;
        OnPropertyChanged(nameof(NewVersion));
        State.CurrModal = new NewVersionViewModel(e);
    }

    public string IsOnlineText => State.IsOnline ? "מחובר לאינטרנט" : "מנותק מהאינטרנט";

    public bool CanSync => State.CanSync;
    public DateTime LastSync => State.LastSync;
    public bool DisplayDownloadProgressBar { get; set; }
    public int DownloadPercent { get; set; }
    public string DownloadMsg { get; set; }
    public string Version { get; set; }
    public string NewVersion { get; set; }

    public ICommand EmailCommand { get; }

    public override void Dispose()
    {
        Events.OnlineChange -= OnOnlineChange;
        Events.SyncedProfile -= OnSyncedProfile;
        Events.SyncingFiles -= OnSyncingFiles;
        Events.NewVersion -= OnNewVersion;
            
        base.Dispose();
    }
}
