using Milavo.OfflineApp.Common;

namespace Milavo.OfflineApp.Services
{
    public partial class OnlineService
    {
        /// <summary>
        /// Online is whether the ping call succeeds; OnlineChange is raised only when that changes.
        /// The answer is the newest app version, announced through NewVersion when it is newer
        /// than this one and no download runs.
        /// </summary>
        public static async Task Ping()
        {
            string? newVersion = null;
            var isOnline = false;
            try
            {
                newVersion = (await My.RestApi.Ping(State.CurrAccount?.Uid, My.CPU))?.Trim();
                isOnline = true;
            }
            catch (Exception)
            {
            }

            if (State.IsOnline != isOnline)
            {
                State.IsOnline = isOnline;
                Events.OnOnlineChange();
            }

            if (isOnline && !State.IsDownloading && Version.TryParse(newVersion, out var version)
                && version > Version.Parse(My.CurrVersion))
            {
                Events.OnNewVersion(newVersion!);
            }
        }
    }
}
