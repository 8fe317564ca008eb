using System;
using System.Globalization;

namespace Evberen.XO.Utility.Conversion
{
    /// <summary>
    /// Class that supports the conversion of controller time-stamp into windows time-stamp
    /// </summary>
    public class ControllerTimestamp
    {
        /// <summary>
        /// The base time class for the conversion with
        /// </summary>
        static readonly DateTime baseTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Base time property
        /// </summary>
        public static DateTime BaseTime { get { return baseTime; } }

        /// <summary>
        /// Convert a controller timestamp defined as long value into a windows timestamp
        /// </summary>
        /// <param name="timestamp">Controller tiime-stamp</param>
        /// <returns>Windows time-stamp</returns>
        public static DateTime GetTime(long timestamp)
        {
            DateTime timestamp_result = new DateTime(timestamp);
            // The timestamp counts whole seconds since baseTime, and one second is 10,000,000
            // ticks. For example, 60 becomes 1970-01-01 00:01:00. Negative input throws.
            return new DateTime(timestamp_result.Ticks * TimeSpan.TicksPerSecond + baseTime.Ticks);
        }

        /// <summary>
        /// Convert a controller timestamp defined as string value in HEX-Format into a windows timestamp
        /// </summary>
        /// <param name="timestamp">Controller timestamp</param>
        /// <returns>Windows time-stamp</returns>
        public static DateTime GetTime(string timestamp)
        {
            long iTimestamp;
            // Plain hex without a "0x" prefix, sign or spaces, so "3C" means 60 seconds.
            // Unparsable or null text gives DateTime(0) instead of throwing.
            if (!Int64.TryParse(timestamp, NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out iTimestamp))
            {
                return new DateTime(0);
            }
            return GetTime(iTimestamp);
        }

        /// <summary>
        /// Convert a windows time stamp into a controller time-stamp as a number of seconds since the start of the epoch
        /// </summary>
        /// <param name="windowsTime">Windows Time</param>
        /// <returns>Controller Timestamp</returns>
        public static long GetControllerTimestampFromWindowsTime(DateTime windowsTime)
        {
            // Inverse of GetTime. Sub-second parts are truncated, so 00:01:00.9 gives 60.
            // DateTime.Kind is ignored.
            return (windowsTime.Ticks - ControllerTimestamp.BaseTime.Ticks) / TimeSpan.TicksPerSecond; //convert ticks to seconds
        }

        /// <summary>
        /// Converts a string representation of a controller date and time into its System.DateTime equivalent.
        /// </summary>
        /// <param name="controllerDateTime">Controller date and time string</param>
        /// <returns>DateTime representation of the controller time string</returns>
        public static DateTime ConvertControllerDateTimeStringToDateTime(string controllerDateTime)
        {
            // we support german and english culture controller versions
            DateTime dateTime;
            // German is tried first, so a string valid in both cultures is read as German. If both
            // attempts fail, the result is DateTime(0).
            if (DateTime.TryParse(controllerDateTime, new ControllerDateTimeFormatProvider(ControllerDateTimeCulture.German), DateTimeStyles.None, out dateTime))
                return dateTime;

            if (DateTime.TryParse(controllerDateTime, new ControllerDateTimeFormatProvider(ControllerDateTimeCulture.English), DateTimeStyles.None, out dateTime))
                return dateTime;

            return new DateTime(0);
        }
    }
}
