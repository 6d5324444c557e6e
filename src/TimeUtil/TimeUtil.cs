/*
 * Static time helpers: current Unix time in milliseconds, zero-padded MM:SS or HH:MM:SS formatting
 * capped at 99:59:59, parsing a three-part string back to milliseconds, and comparing two date
 * strings. The two padding helpers are shared by the formatters.
 */
using UnityEngine;
using System;

namespace TimeUtil
{
    class TimeUtil
    {

        public static long currentMillisecond()
        {
            // Subtracts the tick count of the Unix epoch and divides by 10000 ticks per
            // millisecond, giving milliseconds since the epoch in UTC.
            return (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000;
        }

        public static string millisSecToStr(int _time, int mode, bool space = false)
        {
            string result = string.Empty;
            int hours = 0;
            int mints = 0;
            int secs = 0;
            // Splits into whole seconds and leftover milliseconds; for example, 3723456 gives 3723
            // s and 456 ms.
            int secsInt = _time / 1000;
            int milliS = _time % 1000;

            // Anything under one whole second yields 00:00, with milliseconds still appended in
            // mode 1.
            if (secsInt <= 0)
            {
                result = "00:00";
            }
            else
            {
                mints = secsInt / 60;
                // Under an hour the form is MM:SS, otherwise HH:MM:SS; for example, 3723 s gives
                // 62 minutes, then 1 hour, 2 minutes and 3 seconds.
                if (mints < 60)
                {
                    secs = secsInt % 60;
                    if (space)
                    {
                        result = unitFormat(mints) + " : " + unitFormat(secs);
                    }
                    else
                    {
                        result = unitFormat(mints) + ":" + unitFormat(secs);
                    }
                }
                else
                {
                    hours = mints / 60;
                    // More than 99 hours returns the cap at once, skipping the millisecond part
                    // even in mode 1.
                    if (hours > 99)
                    {
                        if (space)
                        {
                            return "99 : 59 : 59";
                        }
                        return "99:59:59";
                    }
                    mints = mints % 60;
                    secs = (secsInt - hours * 3600 - mints * 60);
                    if (space)
                    {
                        result = unitFormat(hours) + " : " + unitFormat(mints) + " : " + unitFormat(secs);
                    }
                    else
                    {
                        result = unitFormat(hours) + ":" + unitFormat(mints) + ":" + unitFormat(secs);
                    }
                }
            }

            // mode 1 有毫秒
            if (mode == 1)
            {
                // Appends a three-digit millisecond field, so 3723456 in mode 1 gives
                // 01:02:03:456.
                if (space)
                {
                    result = result + " : " + unitFormatMs(milliS);
                }
                else
                {
                    result = result + ":" + unitFormatMs(milliS);
                }
            }

            return result;
        }

        /// <summary>
        /// Same layout for a count of seconds with no millisecond part or spaced variant; for
        /// example, 125 gives 02:05 and 3723 gives 01:02:03.
        /// </summary>
        public static string secToMmSs(int time)
        {
            string result = string.Empty;
            int Seconds = 0;
            int Minus = 0;
            if (time <= 0)
            {
                return "00:00";
            }
            else
            {
                Seconds = time / 60;
                if (Seconds < 60)
                {
                    Minus = time % 60;
                    result = unitFormat(Seconds) + ":" + unitFormat(Minus);
                }
                else
                {

                    int Hour = Seconds / 60;
                    if (Hour > 99)
                        return "99:59:59";
                    Seconds = Seconds % 60;
                    Minus = (time - Hour * 3600 - Seconds * 60);
                    result = unitFormat(Hour) + ":" + unitFormat(Seconds) + ":" + unitFormat(Minus);
                }
            }
            return result;
        }

        /// <summary>
        /// Needs at least three colon-separated parts and reads only the first three; a null or
        /// empty string, too few parts or any non-integer part gives -1. Parts are weighted 60000,
        /// 1000 and 1, so 01:02:345 gives 62345.
        /// </summary>
        public static int timerStrToMilliSecond(string timerStr)
        {
            int result = -1;
            if (string.IsNullOrEmpty(timerStr))
            {
                return -1;
            }

            string[] timeArr = timerStr.Split(':');
            if (timeArr == null || timeArr.Length < 3) {
                return -1;
            }

            int Hour = 0, Seconds = 0, Minus = 0;
            if (int.TryParse(timeArr[0], out Hour) &&
                int.TryParse(timeArr[1], out Seconds) &&
                int.TryParse(timeArr[2], out Minus))
            {
                result = Hour * 60 * 1000;
                result += Seconds * 1000;
                result += Minus;
            }

            return result;
        }

        public static string unitFormatMs(int i)
        {

            string retStr = null;

            // Pads to three digits, so 7 gives 007 and 45 gives 045; 100 and above are unchanged.
            if (i >= 0 && i < 10)
                retStr = "00" + i;
            else if (i < 100)
                retStr = "0" + i;
            else
                retStr = "" + i;

            return retStr;
        }

        public static string unitFormat(int i)
        {

            string retStr = null;

            // Pads 0 to 9 to two digits, so 5 gives 05; other values are unchanged.
            if (i >= 0 && i < 10)
                retStr = "0" + i;
            else
                retStr = "" + i;

            return retStr;
        }

        /// <summary>
        /// Returns the sign from DateTime.Compare for the two parsed dates, or -1 if either string
        /// is null or empty. Convert.ToDateTime parses with the current culture and throws on text
        /// it cannot parse.
        /// </summary>
        public static int CompareDay(string day1, string day2)
        {
            int compare = 0;
            if (string.IsNullOrEmpty(day1) || string.IsNullOrEmpty(day2))
            {
                return -1;
            }

            DateTime oDateTime1 = System.Convert.ToDateTime(day1);

            DateTime oDateTime2 = System.Convert.ToDateTime(day2);
            compare = System.DateTime.Compare(oDateTime1, oDateTime2);

            return compare;
        }
    }
}
