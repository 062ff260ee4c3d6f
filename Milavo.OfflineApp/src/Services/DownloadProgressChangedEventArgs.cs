namespace Milavo.OfflineApp.Services;

/// <summary>
/// Progress of a file sync: which file of how many, the current file's percentage, and an optional
/// message that replaces the file count on screen.
/// </summary>
public class DownloadProgressChangedEventArgs : EventArgs
{
    public int TotalFiles { get; set; }
    public int CurrFile { get; set; }
    public double ProgressPercentage { get; set; }
    public string? Msg { get; set; }

    /// <summary>
    /// Msg when set, else "downloading file X of Y".
    /// </summary>
    public string DisplayMsg => Msg.HasValue() ? Msg! : $"מוריד קובץ {CurrFile} מתוך {TotalFiles}";
}
