/*
 * Implements ISettings on top of a Registry helper bound to a key path below a base registry key,
 * passing group and parameter names straight through. Integers are kept as text in the current
 * culture. Setting Path builds a new helper, so later calls act on the new location.
 */
using Microsoft.Win32;

namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// Class for accessing the registry.
    /// </summary>
    /// <seealso cref="ISettings"/>
    public class RegistrySettings : ISettings
    {
        private string path;
        private Registry registry; // Die Registry als Objekt
        private RegistryKey baseRegistryKey;

        public RegistrySettings(string path, RegistryKey baseRegistryKey)
        {
            // baseRegistryKey is assigned before Path because the Path setter builds the helper
            // from it.
            this.baseRegistryKey = baseRegistryKey;
            this.Path = path;
        }

        public string Path
        {
            set
            {
                path = value;
                registry = new Registry(value, baseRegistryKey);
            }
            get { return path; }
        }

        public string Get(string group, string parameter, string defaultValue)
        {
            return registry.GetValue(group, parameter, defaultValue);
        }

        public int Get(string group, string parameter, int defaultValue)
        {
            string value = Get(group, parameter, defaultValue.ToString(
                System.Globalization.CultureInfo.CurrentCulture));
            // A null result returns the default. Any other text is parsed and throws
            // FormatException when it is not a number, whereas FileSettings falls back to the
            // default.
            if (value == null) return defaultValue;
            else return int.Parse(value, System.Globalization.CultureInfo.CurrentCulture);
        }


        public void Set(string group, string parameter, string parValue)
        {
            // A value that cannot be written, e.g. without write access, is reported, not lost.
            if (!registry.SetValue(group, parameter, parValue))
            {
                throw new System.InvalidOperationException("The registry value " + group + "\\" + parameter + " under " + path + " could not be written.");
            }
        }


        public void Set(string group, string parameter, int parValue)
        {
            Set(group, parameter, parValue.ToString(System.Globalization.CultureInfo.CurrentCulture));
        }

        public void Delete()
        {
            // Passes the request to the helper with no group, while Delete(group) hands the group
            // to the same call.
            registry.DeleteSubKeys();
        }

        public void Delete(string group)
        {
            registry.DeleteSubKeys(group);
        }

        public void Delete(string group, string parameter)
        {
            registry.DeleteValue(group, parameter);
        }

        public string this[string group, string parameter]
        {
            // Reads pass null as the default, so the result is whatever the helper returns for a
            // missing value.
            get { return Get(group, parameter, null); }
            set { Set(group, parameter, value); }
        }
    }
}
