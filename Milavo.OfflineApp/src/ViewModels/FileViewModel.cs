/*
 * Tracks whether one file exists on disk and publishes the result as bindable properties and a
 * status message. The constructor subscribes to Events.OnlineChange and runs the handler once with
 * the current State.IsOnline, so the first check happens during construction. While the file is
 * missing and the app is online, a two-second DispatcherTimer checks it again. Going offline stops
 * that timer. Dispose stops the timer and removes the subscription.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;

namespace Milavo.OfflineApp.ViewModels;

public class FileViewModel : ViewModelBase
{
    public bool IsFileFound { get; set; } = true;

    private DispatcherTimer fileCheckTimer;

    public FileViewModel(string filePath)
    {
        FilePath = filePath;
        Events.OnlineChange += OnOnlineChange;
        OnOnlineChange(null, State.IsOnline);
    }

    public string FilePath { get; }
    public string FoundFilePath { get; private set; }
    public bool IsFileNotFound => !IsFileFound;

    public string FileMsg { get; private set; }

    void OnOnlineChange(object sender, bool isOnline)
    {
        // A file that is already present ends the handler here, so no timer is started or stopped.
        if (IsFileExist()) return;

        if (!IsFileFound & isOnline)
        {
            fileCheckTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            fileCheckTimer.Tick += FileCheck_Tick;
            fileCheckTimer.Start();
        }
        else
        {
            if (fileCheckTimer?.IsEnabled??false)
            {
                fileCheckTimer.Stop();
                fileCheckTimer = null;
            }
        }
    }

    void FileCheck_Tick(object sender=null,EventArgs e=null) =>
        IsFileExist();
    

    public bool IsFileExist()
    {
        bool fileFound = File.Exists(FilePath);
        // The two flag notifications fire only when the result flips, while FoundFilePath is
        // announced again on each call.
        if (IsFileFound != fileFound)
        {
            IsFileFound = fileFound;

            OnPropertyChanged(nameof(IsFileFound));
            OnPropertyChanged(nameof(IsFileNotFound));
        }

        if (fileFound)
        {
            FoundFilePath = FilePath;
            OnPropertyChanged(nameof(FoundFilePath));
        }
        else
        {
            FoundFilePath = null;
            OnPropertyChanged(nameof(FoundFilePath));

            var fileMsg = "השיעור טרם ירד במלואו";
            // The message gains a second sentence only while offline. FileMsg is raised only when
            // the new text differs from the last one.
            if (!State.IsOnline) fileMsg += ". יש להתחבר לאינטרנט...";
            if (fileMsg != FileMsg)
            {
                FileMsg = fileMsg;
                OnPropertyChanged(nameof(FileMsg));
            }
        }

        return fileFound;
    }

    public override void Dispose()
    {
        if (fileCheckTimer?.IsEnabled??false)
        {
            fileCheckTimer.Stop();
            fileCheckTimer = null; 
        }
        Events.OnlineChange -= OnOnlineChange;
        base.Dispose();
    }
}
