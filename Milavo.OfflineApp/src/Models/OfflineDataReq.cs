/*
 * Request payload that sends an account's data JSON, signature, free space and app version.
 */
namespace Milavo.OfflineApp.Models;

public class OfflineDataReq
{
    public Guid AccountUid { get; set; }
    public string? Signature { get; set; }
    public string? DataJson { get; set; }
    public double FreeSpace { get; set; }
    public string? Version { get; set; }
}
