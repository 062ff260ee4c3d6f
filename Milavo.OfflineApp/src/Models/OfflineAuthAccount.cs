/*
 * Identifies the logged-in account. FullName joins FName and LName with one space, is never
 * serialized, and still has the space when either part is null.
 */
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models;

public class OfflineAuthAccount
{
    public Guid Uid { get; set; }
    public string? FName { get; set; }
    public string? LName { get; set; }
    public bool IsTrial { get; set; }

    [JsonIgnore]
    public string FullName => $"{FName} {LName}";
}
