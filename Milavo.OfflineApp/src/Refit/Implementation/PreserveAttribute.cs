namespace Milavo.OfflineAppRefitInternalGenerated;

/// <summary>
/// Marks the Refit implementation in Generated.cs as code that trimming tools must keep.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
sealed class PreserveAttribute : Attribute
{
}
