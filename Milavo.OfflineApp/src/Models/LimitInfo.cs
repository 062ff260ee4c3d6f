/*
 * Holds a daily usage limit as a number plus a unit and converts it to and from a short text form
 * such as "30M". Description builds the Hebrew message shown when the limit is reached.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace Milavo.OfflineApp.Models;

public class LimitInfo
{
    /// <summary>
    /// ShortName is what ToString writes and what the string constructor parses; "M" means Minutes.
    /// </summary>
    public enum LimitUnits
    {
        [Display(Name = "No Limit", ShortName = "X")]
        NoLimit = 0,

        [Display(Name = "Minutes", ShortName = "M")]
        Minutes,

        [Display(Name = "Videos", ShortName = "V")]
        Videos,
    }

    /// <summary>
    /// Matches optional digits followed by exactly one of M, V or X, ignoring case. For example,
    /// "30m" and "X" both match.
    /// </summary>
    private static readonly Regex TimeUnitRegex = new(@"^(?<Val>\d*)(?<Unit>M|V|X)$",
                                                          RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public LimitInfo()
    {
    }

    public LimitInfo(string str)
    {
        // Tracing "30m": Val is "30" and Unit is "m", which upper-cases to "M", giving Value 30
        // and Minutes. With "X" or any unmatched unit, Unit falls back to NoLimit.
        var m = TimeUnitRegex.Match(str);
        Value = m.Groups["Val"].Value.ToInt();
        Unit = m.Groups["Unit"].Value.ToUpper() switch
        {
            "M" => LimitUnits.Minutes,
            "V" => LimitUnits.Videos,
            _ => LimitUnits.NoLimit,
        };
    }

    public override string ToString()
    {
        // Writes Value followed by the unit's ShortName, so 2 Videos gives "2V" and a default
        // instance gives "0X". The string constructor reads both back.
        return $"{Value:0}{Unit.Display("ShortName")}";
    }

    public string Description()
    {
        // DayOfWeek runs from Sunday (0) to Saturday (6), so Sunday to Thursday get the first
        // message and Friday and Saturday get the second.
        var dayMsg = DateTime.Today.DayOfWeek < DayOfWeek.Friday
                        ? "נתראה מחר..."
                        : "נתראה ביום ראשון... שבת שלום";
        return Unit switch
        {
            LimitUnits.Minutes => $"הורשית ללמוד {Value} דקות ביום.\n{dayMsg}",
            LimitUnits.Videos => Value == 1 ? $"הורשית ללמוד שיעור אחד ביום.\n{dayMsg}"
                                            : $"הורשית ללמוד {Value} שיעורים ביום.\n{dayMsg}",
            _ => $"ההקצאה היומית שלך הסתיימה.\n{dayMsg}",
        };
    }

    public int Value { get; set; }
    public LimitUnits Unit { get; set; }
}
