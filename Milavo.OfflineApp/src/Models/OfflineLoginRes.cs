/*
 * Login response with the account under JSON key "a" and the access token under "t", plus a trial
 * flag.
 */
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Models;

public class OfflineLoginRes
{
    [JsonPropertyName("a")] public OfflineAuthAccount? Account { get; set; }

    [JsonPropertyName("t")] public string? AccessToken { get; set; }

    public bool IsTrial { get; set; }
}
