/*
 * Keeps the app in step with the server using three dispatcher timers, whose Tick handlers run on
 * the UI thread. The ping timer starts at once. The profile sync timer first ticks after a profile
 * sync that an account login triggers. The trivia timer first ticks after a profile sync whose
 * data has IsChallenge set. Each handler stops its own timer, does its work and restarts it, so
 * the interval counts from the end of one run, and the timer does not tick while that run is
 * awaiting. Both sync handlers share profilePayload and lastDiskCheck and write their results into
 * State.
 */
using System.Windows.Threading;
using System;
using Grpc.Net.Client;
using Milavo.Grpc.OfflineData;
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.ViewModels;
using Milavo.OfflineApp.Models;
using System.Linq;

namespace Milavo.OfflineApp.Services
{
    public partial class OnlineService : IDisposable
    {
        private DispatcherTimer pingTimer;
        private DispatcherTimer syncProfileTimer;
        private DispatcherTimer syncTriviaTimer;
        /// <summary>
        /// Machine details are built once. AccountUid and FreeSpace are overwritten by each sync
        /// before being copied into a fresh request.
        /// </summary>
        private SyncRequest profilePayload;
        /// <summary>
        /// MinValue makes the first sync of either kind re-read free space. After that, both
        /// handlers together refresh it at most once per 60 minutes.
        /// </summary>
        private DateTime lastDiskCheck = DateTime.MinValue;

        public OnlineService()
        {
            this.pingTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            this.pingTimer.Tick += this.ping_Tick;
            // Called directly so the first ping happens now rather than after 10 s. Being async
            // void, it hands control back to the constructor at its first await.
            this.ping_Tick(null, null);
            #region profile offline data sync... 
            this.profilePayload = new SyncRequest
            {
                Signature = My.CPU,
                DataJson = new
                {
                    MachineName = System.Environment.MachineName,
                    OSVersion = System.Environment.OSVersion.VersionString.Replace("Microsoft Windows NT", "Win"),
                    Is64BitOS = System.Environment.Is64BitOperatingSystem,
                    CpuCores = System.Environment.ProcessorCount,
                }.ToJson(),
                FreeSpace = My.AvailableFreeSpace,
                Version = My.CurrVersion,
            };
            // Created disabled. It first starts at the end of syncProfile_Tick, so nothing syncs
            // periodically until an AccountLogin event runs that handler once.
            this.syncProfileTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(60), IsEnabled = false };
            this.syncProfileTimer.Tick += this.syncProfile_Tick;
            #endregion
            #region trivia sync...
            // Also created disabled. It starts only after syncTrivia_Tick has run once, which
            // syncProfile_Tick triggers for challenge data.
            this.syncTriviaTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(10), IsEnabled = false };
            this.syncTriviaTimer.Tick += this.syncTrivia_Tick;
            #endregion

            Events.AccountLogin += this.OnAccountLogin;
        }

        private void OnAccountLogin(object sender, EventArgs e)
        {
            syncProfile_Tick(null, null);
        }

        private async void ping_Tick(object sender, EventArgs e)
        {
            this.pingTimer.Stop();
            await Ping();
            this.pingTimer.Start();
        }


        private async void syncProfile_Tick(object sender, EventArgs e)
        {
            this.syncProfileTimer.Stop();
            // Offline, signed out or downloading, the timer is restarted before returning, so the
            // periodic sync resumes on a later tick.
            if (!State.IsOnline || State.CurrAccount == null || State.IsDownloading)
            {
                this.syncProfileTimer.Start();
                return;
            }
            this.profilePayload.AccountUid = State.CurrAccount.Uid.ToString();
            if (DateTime.Now.Subtract(this.lastDiskCheck).TotalMinutes > 60)
            {
                this.lastDiskCheck = DateTime.Now;
                this.profilePayload.FreeSpace = My.AvailableFreeSpace;
            }
            var request = new OfflineDataReq
            {
                AccountUid = this.profilePayload.AccountUid.ToGuid(),
                Signature = this.profilePayload.Signature,
                DataJson = this.profilePayload.DataJson,
                FreeSpace = this.profilePayload.FreeSpace,
                Version = this.profilePayload.Version,
            };
            try
            {
                var bag = await My.RestApi.GetData(request);
                // A positive code is turned into an exception, so the catch skips the rest and
                // leaves LastSync and CurrData unchanged. Zero and negative codes count as
                // success.
                if (bag.Code > 0)
                {
                    throw new Exception(bag.Msg);
                }
                State.LastSync = DateTime.Now;

                // Data is compared by the MD5 of its JSON. Saving, re-resolving the user and
                // raising OnSyncedProfile happen only when the server copy differs from the one in
                // memory.
                if (bag.Data.ToJson().MD5Hash() != State.CurrData.ToJson().MD5Hash())
                {
                    // IsTrial is overwritten with the account's value before the new data replaces
                    // CurrData and is written to FILE_DATA.
                    bag.Data.IsTrial = State.CurrAccount.IsTrial;
                    State.CurrData = bag.Data;
                    await My.Save(State.CurrData, My.FILE_DATA);
                    if (State.CurrUser != null)
                    {
                        // The signed-in user is looked up by Id in the new user list. If the user
                        // is gone, they are logged out; otherwise CurrUser takes the fresh object.
                        var user = bag.Data.Users.FirstOrDefault(x => x.Id == State.CurrUser.Id);
                        if (user == null)
                            My.UserLogout();
                        else
                            State.CurrUser = user;
                    }
                    Events.OnSyncedProfile();
                }

                if (bag.Data.IsChallenge)
                {
                    // Challenge accounts get an immediate trivia sync, and that sync also starts
                    // the trivia timer when it finishes.
                    syncTrivia_Tick(null, null);
                }
                if (State.CurrData.IsInactive)
                {
                    My.AccountLogout();
                }
                else
                {
                    // With no subscription, no course and no challenge, a MsgViewModel modal is
                    // shown and the page is cleared, which disposes it through the CurrPage
                    // setter. The is-check keeps each 60 s tick from replacing a message modal
                    // that is already open.
                    if (!State.CurrData.IsSubscribed && !State.CurrData.HasCourse && !State.CurrData.IsChallenge &&
                        !(State.CurrModal is MsgViewModel))
                    {
                        State.CurrModal = new MsgViewModel("מנוי פג תוקף", "המנוי שלך לתוכנת Edulo פג תוקף" + Environment.NewLine +
                                                                          "הורים, לרכישת מנוי כנסו ל-edulo.example" +
                                                                          Environment.NewLine + "אם רכשתם מנוי, יש ללחוץ על ניתוק חשבון", true);
                        State.CurrPage = null;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Reached after success and after any caught exception, so the sync keeps retrying
            // every 60 s.
            this.syncProfileTimer.Start();
        }

        private async void syncTrivia_Tick(object sender, EventArgs e)
        {
            this.syncTriviaTimer.Stop();
            if (!State.IsOnline || State.CurrAccount == null || State.IsDownloading)
            {
                this.syncTriviaTimer.Start();
                return;
            }
            // Same payload refresh as the profile sync, sharing lastDiskCheck with it.
            this.profilePayload.AccountUid = State.CurrAccount.Uid.ToString();
            if (DateTime.Now.Subtract(this.lastDiskCheck).TotalMinutes > 60)
            {
                this.lastDiskCheck = DateTime.Now;
                this.profilePayload.FreeSpace = My.AvailableFreeSpace;
            }
            var request = new OfflineDataReq
            {
                AccountUid = this.profilePayload.AccountUid.ToGuid(),
                Signature = this.profilePayload.Signature,
                DataJson = this.profilePayload.DataJson,
                FreeSpace = this.profilePayload.FreeSpace,
                Version = this.profilePayload.Version,
            };
            try
            {
                // Here no Code is checked. Whatever Data comes back is compared by hash and, if it
                // differs, stored in CurrDataTrivia and FILE_TRIVIA.
                var bag = await My.RestApi.GetDataTrivia(request);

                if (bag.Data.ToJson().MD5Hash() != State.CurrDataTrivia.ToJson().MD5Hash())
                {
                    State.CurrDataTrivia = bag.Data;
                    await My.Save(State.CurrDataTrivia, My.FILE_TRIVIA);
                }
            }
            catch (Exception ex)
            {
            }
            this.syncTriviaTimer.Start();
        }
        public void Dispose()
        {
            this.pingTimer.Stop();
            this.pingTimer = null;
            this.syncTriviaTimer.Stop();
            this.syncTriviaTimer = null;
            this.syncProfileTimer.Stop();
            this.syncProfileTimer = null;
        }
    }
}
