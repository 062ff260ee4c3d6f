/*
 * Main window that hides itself behind a tray icon when minimised and comes back, in its last
 * non-minimised state, when the icon is clicked. Once loaded, it loads app data and pings the
 * online service. Unless a download is running, it then reads an embedded trial id, fetches that
 * trial account, starts file sync, and either logs in a stored or trial account or opens the login
 * modal. Finally it empties the app's temp folder.
 */
using Milavo.Grpc.OfflineData;
using Milavo.OfflineApp.ViewModels;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.Models;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using WindowState = System.Windows.WindowState;

namespace Milavo.OfflineApp;

public partial class MainWindow : Window
{
    #region Members

    /// <summary>
    /// Last state other than Minimized, reapplied when the tray icon is clicked.
    /// </summary>
    private WindowState m_storedWindowState;
    private System.Windows.Forms.NotifyIcon? m_notifyIcon;
    #endregion



    #region Constructors

    public MainWindow(OnlineService onlineService)
    {
    }
    public MainWindow()
    {
        this.InitializeComponent();

        // While the window is minimised, this tray icon stands in for it.
        this.m_notifyIcon = new System.Windows.Forms.NotifyIcon
        {
            Text = this.Title,
            Icon = System.Drawing.SystemIcons.Application
        };
        this.m_notifyIcon.Click += this.m_notifyIcon_Click;
    }

    #endregion Constructors

    #region Eventhandlers
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
    private void OnClose(object sender, CancelEventArgs args)
    {
        // Setting the field to null makes later ShowTrayIcon calls do nothing.
        this.m_notifyIcon?.Dispose();
        this.m_notifyIcon = null;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
    private void OnStateChanged(object sender, EventArgs args)
    {
        // Hiding fires OnIsVisibleChanged, which then shows the tray icon.
        if (this.WindowState == WindowState.Minimized)
            this.Hide();
        else
            this.m_storedWindowState = this.WindowState;
    }

    /// <summary>
    /// window visibility is being changed
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        this.CheckTrayIcon();
    }

    private void m_notifyIcon_Click(object sender, EventArgs e)
    {
        // Show makes the window visible, so OnIsVisibleChanged hides the tray icon again.
        this.Show();
        this.WindowState = this.m_storedWindowState;
    }

    #endregion

    #region hilfsfunktionen

    private void CheckTrayIcon()
    {
        // The icon is visible exactly when the window is not.
        this.ShowTrayIcon(!this.IsVisible);
    }

    private void ShowTrayIcon(bool show)
    {
        if (this.m_notifyIcon != null)
            this.m_notifyIcon.Visible = show;
    }
    #endregion
    #region Hilfsfunktionen

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Switching Topmost on and then off brings the window to the front without keeping it
        // above other windows.
        this.Topmost = true;
        this.Topmost = false;

        await My.Load(this);

        await OnlineService.Ping();

        if (!State.IsDownloading)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // SingleOrDefault throws if several resources match; the catch below then skips
                // trial setup.
                string? uidResource = assembly.GetManifestResourceNames().SingleOrDefault(n => n.EndsWith("trial.txt", StringComparison.InvariantCultureIgnoreCase));
                string? uid = null;

                if (uidResource != null) using (Stream stream = assembly.GetManifestResourceStream(uidResource))
                using (StreamReader reader = new(stream)) uid = await reader.ReadToEndAsync();

                // Without an embedded trial id no trial request is sent.
                if (uid.HasValue())
                {
                    LoginResponse trial = await My.GrpcClient.TrialDataAsync(new TrialDataRequest { Uid = uid });
                    // Trial data is stored only when the response carries a result.
                    if (trial.ResultCase != LoginResponse.ResultOneofCase.Unset) State.TrialData = new OfflineAuthAccount
                    {
                        Uid = trial.Account.Uid.ToGuid(),
                        FName = trial.Account.FName,
                        LName = trial.Account.LName,
                        IsTrial = trial.Account.IsTrial
                    };
                }
            }
            catch (Exception) { }

            // Syncs the files of whichever account signs in: a restored one, a trial or one from the
            // login screen.
            SyncService.Init();

            // A stored account is logged in again if it is a regular account, or if it is a trial
            // account whose uid matches the embedded trial.
            if (State.CurrData != null && State.CurrData.IsTrial == true && State.TrialData != null && State.CurrData.Uid == State.TrialData.Uid
                || State.CurrData != null && State.CurrData.IsTrial == false)
            {
                My.AccountLogin(new OfflineAuthAccount
                {
                    Uid = State.CurrData.Uid,
                    FName = State.CurrData.FName,
                    LName = State.CurrData.LName,
                    IsTrial = State.CurrData.IsTrial
                });
            }
            else
            {
                if (State.TrialData != null)
                {
                    My.AccountLogin(State.TrialData);
                }

                // The login modal opens unless a trial account is now current.
                if (State.CurrAccount?.IsTrial != true) State.CurrModal = new AccountLoginViewModel();
            }
        }

        //clean temp dir
        DirectoryInfo tempDir = new(Path.Combine(Path.GetTempPath(), "Milavo"));
        // Each failed delete is ignored, so one locked file does not stop the rest; subfolders are
        // left alone.
        if (tempDir.Exists) foreach (FileInfo file in tempDir.GetFiles()) try { file.Delete(); } catch { }
    }
    #endregion
}
