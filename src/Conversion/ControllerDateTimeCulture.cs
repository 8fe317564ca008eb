namespace Evberen.XO.Utility.Conversion
{
    /// <summary>
    /// Language of the day and month abbreviations in a controller date string.
    /// </summary>
    public enum ControllerDateTimeCulture
    {
        English,
        German
    }
}
