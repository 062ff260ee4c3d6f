/*
 * Describes one viewing action on a video by an account, and optionally by a user, with position,
 * duration, online flag, creation time and an optional hub error.
 */
namespace Milavo.OfflineApp.Models;

public class OfflineViewActionReq
{
    public Guid AccountUid { get; set; }
    public int? UserID { get; set; }
    public Guid? UserUid { get; set; }
    public int VideoID { get; set; }
    public string? SessionID { get; set; }
    public int ActionID { get; set; }
    public float Position { get; set; }
    public int Duration { get; set; }
    public bool IsOnline { get; set; }
    public long Created { get; set; }
    public string? HubError { get; set; }
}
