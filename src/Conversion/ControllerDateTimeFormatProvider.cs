/*
 * Supplies a DateTimeFormatInfo for reading and writing controller dates in German or English,
 * using two-letter day abbreviations and fixed three-letter month abbreviations. GetFormat answers
 * only requests for DateTimeFormatInfo and builds a fresh instance on each call, choosing German
 * when the culture is German and English for any other value.
 */
using System;
using System.Globalization;

namespace Evberen.XO.Utility.Conversion
{
    /// <summary>
    /// provide a date/time format-info depending on selected culture
    /// </summary>
    public class ControllerDateTimeFormatProvider:IFormatProvider 
    {
        private readonly ControllerDateTimeCulture controllerCulture;

        public ControllerDateTimeFormatProvider(ControllerDateTimeCulture controllerCulture)
        {
            this.controllerCulture = controllerCulture;
        }
        
        public object GetFormat(Type formatType) 
        {
            // Returning null for other types lets the caller fall back to its default formatting.
            if (formatType != typeof(DateTimeFormatInfo)) 
            {
                return null;
            }

            return CreateFormatInfo();
        }
 
        private static DateTimeFormatInfo CreateEnglishFormatInfo()
        {
            CultureInfo info = new CultureInfo("en");
            // A CultureInfo made with its constructor is writable, which allows the abbreviation
            // arrays below to be replaced.
            DateTimeFormatInfo formatInfo = info.DateTimeFormat;

            formatInfo.AbbreviatedDayNames = new[]{"Su", "Mo", "Tu", "We", "Th", "Fr", "Sa"};
            // .NET requires thirteen month entries, the last for thirteen-month calendars, so an
            // empty final entry fills that slot.
            formatInfo.AbbreviatedMonthNames = new[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "" }; 

            return formatInfo;
        }

        private static DateTimeFormatInfo CreateGermanFormatInfo()
        {
            CultureInfo info = new CultureInfo("de");
            DateTimeFormatInfo formatInfo = info.DateTimeFormat;

            formatInfo.AbbreviatedDayNames = new[]{"So", "Mo", "Di", "Mi", "Do", "Fr", "Sa"};
            formatInfo.AbbreviatedMonthNames = new[] { "Jan", "Feb", "Mae", "Apr", "Mai", "Jun", "Jul", "Aug", "Sep", "Okt", "Nov", "Dez", "" }; 

            return formatInfo;
        }

        private DateTimeFormatInfo CreateFormatInfo()
        {
            // Any value other than German, including unlisted enum values, selects English.
            if(controllerCulture == ControllerDateTimeCulture.German)
            {
                return CreateGermanFormatInfo();
            }
            else
            {
                return CreateEnglishFormatInfo();
            }
        }
    }
}
