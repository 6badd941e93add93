/*
 * Returns the first day of a date's month, week or year, with the time of day set to midnight.
 */
using System;

namespace JaldaRel.Data.Classes
{
    public static class DateTimeHelper
    {
        public static DateTime GetMonthStartDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Weeks start on Monday, or on Sunday when startOnSunday is set.
        /// </summary>
        public static DateTime GetWeekStartDate(DateTime date, bool startOnSunday)
        {
            var firstDay = startOnSunday ? DayOfWeek.Sunday : DayOfWeek.Monday;
            // This is the number of days back to the week start. A Wednesday with a Monday start
            // gives (3 - 1 + 7) % 7 = 2, and a Sunday gives (0 - 1 + 7) % 7 = 6. Adding 7 keeps
            // the value non-negative before the modulo.
            int daysBack = ((int)date.DayOfWeek - (int)firstDay + 7) % 7;
            return date.Date.AddDays(-daysBack);
        }

        public static DateTime GetYearStartDay(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }
    }
}
