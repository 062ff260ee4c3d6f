/*
 * Records how many seconds of one video a user watched.
 */
namespace Milavo.OfflineApp.Models;

public class UserDailyView
{
    public int VideoID { get; set; }
    public int DurationSecs { get; set; }
}
