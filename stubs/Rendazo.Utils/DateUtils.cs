// Stand-in for the maker's general library Rendazo.Utils (DateUtils), which cannot be had: calendar helpers.
using System;

namespace Rendazo.Utils.Classes
{
    /// <summary>Bounds of SQL dates and the first/last day of weeks, months and other calendar blocks.</summary>
    public static class DateUtils
    {
        /// <summary>The lowest date SQL (CE) stores.</summary>
        public static DateTime SqlCeMinDate { get; } = new DateTime(1753, 1, 1);

        /// <summary>The highest date SQL (CE) stores.</summary>
        public static DateTime SqlCeMaxDate { get; } = new DateTime(9999, 12, 31);

        public static DateTime GetMinDate(DateTime date1, DateTime date2)
        {
            return date1 <= date2 ? date1 : date2;
        }

        public static DateTime GetMaxDate(DateTime date1, DateTime date2)
        {
            return date1 >= date2 ? date1 : date2;
        }

        /// <summary>The Monday of the date's week.</summary>
        public static DateTime GetWeekStart(DateTime date)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }

        /// <summary>The Sunday of the date's week.</summary>
        public static DateTime GetWeekEnd(DateTime date)
        {
            return GetWeekStart(date).AddDays(6);
        }

        public static DateTime GetMonthStart(DateTime date)
        {
            return GetBlockStart(date, 1);
        }

        public static DateTime GetMonthEnd(DateTime date)
        {
            return GetBlockEnd(date, 1);
        }

        /// <summary>The first day of the two-month block (Jan-Feb, Mar-Apr, ...).</summary>
        public static DateTime GetTwoMonthsStart(DateTime date)
        {
            return GetBlockStart(date, 2);
        }

        public static DateTime GetTwoMonthsEnd(DateTime date)
        {
            return GetBlockEnd(date, 2);
        }

        public static DateTime GetQuaterStart(DateTime date)
        {
            return GetBlockStart(date, 3);
        }

        public static DateTime GetQuaterEnd(DateTime date)
        {
            return GetBlockEnd(date, 3);
        }

        public static DateTime GetHalfyearStart(DateTime date)
        {
            return GetBlockStart(date, 6);
        }

        public static DateTime GetHalfyearEnd(DateTime date)
        {
            return GetBlockEnd(date, 6);
        }

        public static DateTime GetYearStart(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime GetYearEnd(DateTime date)
        {
            return new DateTime(date.Year, 12, 31);
        }

        /// <summary>The first day of the two-year block; blocks begin in even years.</summary>
        public static DateTime GetTwoYearsStart(DateTime date)
        {
            return new DateTime(date.Year - date.Year % 2, 1, 1);
        }

        public static DateTime GetTwoYearsEnd(DateTime date)
        {
            return new DateTime(date.Year - date.Year % 2 + 1, 12, 31);
        }

        private static DateTime GetBlockStart(DateTime date, int months)
        {
            return new DateTime(date.Year, (date.Month - 1) / months * months + 1, 1);
        }

        private static DateTime GetBlockEnd(DateTime date, int months)
        {
            var last = GetBlockStart(date, months).AddMonths(months - 1);
            return new DateTime(last.Year, last.Month, DateTime.DaysInMonth(last.Year, last.Month));
        }
    }
}
