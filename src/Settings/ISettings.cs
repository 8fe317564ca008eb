namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// A settings store holding values by group and parameter name.
    /// </summary>
    public interface ISettings
    {
        string Get(string group, string parameter, string defaultValue);

        int Get(string group, string parameter, int defaultValue);

        void Set(string group, string parameter, string parValue);

        void Set(string group, string parameter, int parValue);
    }
}
