/*
 * Formats DateTimeOffset values as short English phrases relative to a reference moment: "Today"
 * or "Yesterday" within the same calendar year, minutes-ago wording for the last quarter hour, and
 * otherwise a short date and short time. The range formatter builds on the day formatter for
 * ranges within one date, and on the minute-aware formatter for ranges that span several dates.
 */
using System;
using System.Globalization;
using System.Linq;

namespace ElbeRix.Flow.Designer.Extensions
{
    using System;
    using System.Globalization;

    internal static class DateTimeExtensions
    {
        public static string ToRelativeDayString(this DateTimeOffset dt)
        {
            // DateTime.Now converts implicitly to a DateTimeOffset carrying the local offset.
            return ToRelativeDayString(dt, DateTime.Now);
        }

        public static string ToRelativeDayString(this DateTimeOffset dt, DateTimeOffset referenceTime)
        {
            var when = referenceTime;

            // Days are compared by Year and DayOfYear as each value stands, with no offset
            // conversion; on 1 January the reference DayOfYear minus one is 0, so 31 December gets
            // a short date rather than "Yesterday".
            if (dt.Year == when.Year)
            {
                if (dt.DayOfYear == when.DayOfYear)
                    return "Today";
                if (dt.DayOfYear == when.DayOfYear - 1)
                    return "Yesterday";
            }

            // Without a culture argument the "d" pattern follows the current thread culture.
            return dt.ToString("d");
        }

        public static string ToRelativeDayAndTimeString(this DateTimeOffset dt, CultureInfo culture, bool withPreposition = false)
        {
            // Converting to local time first makes the day and the short time match the local
            // clock that the elapsed span is measured against.
            dt = dt.ToLocalTime();

            var timeSinceNow = DateTimeOffset.Now.Subtract(dt);

            // For example, 7 minutes 40 seconds ago gives Minutes 7 and "7 minutes ago"; 15
            // minutes or more gives the day plus the time.
            if (timeSinceNow < TimeSpan.FromMinutes(15))
            {
                // Minutes is the minutes part, not the total; below 15 minutes they are the same.
                // A future time gives a negative span, which is worded as "Just now".
                if (timeSinceNow.Minutes <= 0)
                    return withPreposition ? "just now" : "Just now";
                else if (timeSinceNow.Minutes == 1)
                    return withPreposition ? "one minute ago" : "One minute ago";
                else
                    return string.Format("{0} minutes ago", timeSinceNow.Minutes);
            }
            else
                return (withPreposition ? "at " : "") + ToRelativeDayString(dt) 
                    + ", " + dt.ToString("t", culture);
        }

        /// <summary>
        /// Unlike the overload above, this one measures the day against the given reference time,
        /// keeps the value's own offset and never uses minutes-ago wording.
        /// </summary>
        public static string ToRelativeDayAndTimeString(this DateTimeOffset dt,DateTime referenceTime, CultureInfo culture)
        {
            return ToRelativeDayString(dt, referenceTime) + ", " + dt.ToString("t", culture);
        }

        public static string ToRelativeRangeString(this DateTimeOffset from, DateTimeOffset to, DateTimeOffset now, CultureInfo culture)
        {
            // The same date, hour and minute give one time; the same date gives a from-to time
            // pair; different dates give two full strings, and that last branch compares against
            // the current clock, not against now.
            if (from.Date == to.Date
                && from.Hour == to.Hour 
                && from.Minute == to.Minute)
                return ToRelativeDayString(from, now) + " " + from.ToString("t", culture);
            else if (from.Date == to.Date)
                return ToRelativeDayString(from, now) + 
                    " " + from.ToString("t", culture) + "-" + to.ToString("t", culture);
            else
                return ToRelativeDayAndTimeString(from, culture) + " - " + ToRelativeDayAndTimeString(to, culture);
        }
    }
}
