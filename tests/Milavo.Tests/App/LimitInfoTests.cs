/*
 * Checks how LimitInfo parses a count followed by a unit letter, how it writes the value back
 * through ToString, and the sentence Description gives for each unit and count.
 */
using Milavo.OfflineApp.Models;

namespace Milavo.Tests.App;

public class LimitInfoTests
{
    [Fact]
    public void ShortForm_ReadsAndWritesBothUnits()
    {
        var videos = new LimitInfo("3V");
        var minutes = new LimitInfo("45m");

        Assert.Equal((3, LimitInfo.LimitUnits.Videos, "3V"), (videos.Value, videos.Unit, videos.ToString()));
        // A lower-case "m" is read as Minutes and written back upper-case, so the unit letter is
        // parsed regardless of case.
        Assert.Equal((45, LimitInfo.LimitUnits.Minutes, "45M"), (minutes.Value, minutes.Unit, minutes.ToString()));
    }

    [Fact]
    public void InputThatDoesNotMatch_GivesNoLimitZero()
    {
        var limit = new LimitInfo("3 days");

        // An unparsable string gives Value 0 and Unit NoLimit, which ToString writes as "0X".
        Assert.Equal((0, LimitInfo.LimitUnits.NoLimit, "0X"), (limit.Value, limit.Unit, limit.ToString()));
    }

    [Fact]
    public void Description_PerUnit()
    {
        // Counts of 1 and 4 give different sentences, so Description words the singular apart from
        // the plural.
        Assert.StartsWith("הורשית ללמוד שיעור אחד ביום.", new LimitInfo("1V").Description());
        Assert.StartsWith("הורשית ללמוד 4 שיעורים ביום.", new LimitInfo("4V").Description());
        Assert.StartsWith("הורשית ללמוד 40 דקות ביום.", new LimitInfo("40M").Description());
    }
}
