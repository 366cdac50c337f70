/*
 * Converts between DateTime, Unix seconds and the compact digit strings used in data files, and
 * finds the latest hourly, weekly or monthly reset moment at or before a reference time. The
 * weekly calculation builds on the hourly one. A server clock offset is kept in two static fields:
 * SetServerBaseTime pairs a server time with a local UTC instant, and ServerBaseUtcNow adds the
 * local time elapsed since that instant.
 */
using System;

namespace ElneFen.Data
{
    public static class TimeUtility
    {
        public static DateTime unixTimestampMinTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Lies just short of the end of the signed 32-bit seconds range.
        /// </summary>
        public static DateTime unixTimestampMaxTime = new DateTime(2038, 1, 19, 3, 14, 0, DateTimeKind.Utc);

        public static long GetUnixTimestamp(DateTime date)
        {
            var unixStart = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Subtracts raw ticks, so the Kind of date is ignored and a local time is treated as
            // if it were UTC; integer division then drops any sub-second part.
            Int64 unixTimeStamp = date.Ticks - unixStart.Ticks;
            var result = unixTimeStamp / System.TimeSpan.TicksPerSecond; //returns the total seconds (which is a UNIX timestamp)

            return result;
        }

        //server time secs to DateTime
        public static System.DateTime GetTimeFromTimestamp(long timestamp)
        {
            var unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var date = unixStart.AddSeconds(timestamp);
            return date;
        }

        public static System.DateTime CalculateLastHourResetTime(System.DateTime referenceTime, int resetHour)
        {
            // Builds today's reset at resetHour UTC and steps back a day if that is still ahead,
            // e.g. reference 02:00 with resetHour 5 gives yesterday 05:00.
            DateTime result = new DateTime(referenceTime.Year, referenceTime.Month, referenceTime.Day,
                resetHour, 0, 0, DateTimeKind.Utc);

            if (result > referenceTime)
                result = result.AddDays(-1);

            return result;
        }

        public static System.DateTime CalculateLastWeeklyResetTime(System.DateTime referenceTime, DayOfWeek resetDay, int resetHour)
        {
            DateTime result = CalculateLastHourResetTime(referenceTime, resetHour);
            // Shifts within the same week toward resetDay, which can land after referenceTime; the
            // loop then steps back whole weeks, e.g. Wednesday 10:00 with a Friday reset at hour 5
            // moves to Friday 05:00 and then back to the previous Friday.
            result = result.AddDays(resetDay - result.DayOfWeek);

            while (result > referenceTime)
                result = result.AddDays(-7);

            return result;
        }

        public static System.DateTime CalculateLastMonthDayResetTime(System.DateTime referenceTime, int resetDay, int resetHourInDay = 0)
        {
            DateTime result;

            if (resetDay > 0)
            {
                result = new DateTime(referenceTime.Year, referenceTime.Month, resetDay,
                    resetHourInDay, 0, 0, DateTimeKind.Utc);
            }
            else
            {
                // A non-positive resetDay counts from the month's end: -1 is the last day and -2
                // the day before it; 0 gives delta -1, a day past the month's end, and the
                // constructor throws.
                int delta = (-resetDay) - 1;
                result = new DateTime(referenceTime.Year, referenceTime.Month,
                    System.DateTime.DaysInMonth(referenceTime.Year, referenceTime.Month) - delta,
                    resetHourInDay, 0, 0, DateTimeKind.Utc);
            }

            if (result > referenceTime)
            {
                result = result.AddMonths(-1);
                // AddMonths clamps the day instead of recounting from the end, so the day is
                // rebuilt from the previous month's length: a -2 reset on a 30th moving into a
                // 28-day February clamps to the 28th, but the rule needs the 27th.
                if (resetDay < 0)
                    result = new DateTime(result.Year, result.Month,
                        System.DateTime.DaysInMonth(result.Year, result.Month) + resetDay + 1,
                        resetHourInDay, 0, 0, DateTimeKind.Utc);
            }

            return result;
        }

        public static System.DateTime GetDateTimeByTimeString(string dateTimeString)
        {
            // Expects at least twelve digits: four for the year, then two each for month, day,
            // hour and minute; seconds are zero and the result's Kind is Unspecified.
            int year = Int32.Parse(dateTimeString.Substring(0, 4));
            int month = Int32.Parse(dateTimeString.Substring(4, 2));
            int day = Int32.Parse(dateTimeString.Substring(6, 2));
            int hour = Int32.Parse(dateTimeString.Substring(8, 2));
            int minute = Int32.Parse(dateTimeString.Substring(10, 2));

            DateTime dateTimeResult = new DateTime(year, month, day, hour, minute, 0);

            return dateTimeResult;
        }

        public static System.TimeSpan GetTimeSpanByTimeString(string dateTimeString)
        {
            // Reads six digits as hours, minutes and seconds, so "013000" gives one hour thirty
            // minutes.
            int hour = Int32.Parse(dateTimeString.Substring(0, 2));
            int minute = Int32.Parse(dateTimeString.Substring(2, 2));
            int second = Int32.Parse(dateTimeString.Substring(4, 2));

            return new TimeSpan(hour, minute, second);
        }

        public static int CalculateRefreshTimes(System.DateTime lastCheck, long resetTimestamp)
        {
            // Counts whole periods of resetTimestamp seconds since lastCheck, e.g. 7200 seconds
            // elapsed with a 3600 period gives 2; a zero period throws DivideByZeroException.
            var elapsedTime = GetUnixTimestamp(DateTime.UtcNow) - GetUnixTimestamp(lastCheck);
            var refreshTime = (int)(elapsedTime / resetTimestamp);
            return refreshTime;
        }

        private static DateTime ms_serverBaseTime;
        private static DateTime ms_localBaseTime;

        public static void SetServerBaseTime(DateTime serverBaseTime)
        {
            SetServerBaseTime(serverBaseTime, DateTime.UtcNow);
        }

        public static void SetServerBaseTime(DateTime serverBaseTime, DateTime localBaseTime)
        {
            ms_serverBaseTime = serverBaseTime;
            ms_localBaseTime = localBaseTime;
        }

        public static DateTime ServerBaseUtcNow
        {
            get
            {
                // Before any SetServerBaseTime call both fields are DateTime.MinValue, so this
                // evaluates to the local DateTime.UtcNow.
                return ms_serverBaseTime + (DateTime.UtcNow - ms_localBaseTime);
            }
        }
    }
}
