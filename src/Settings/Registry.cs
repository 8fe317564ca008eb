/*
 * Reads, writes and deletes Windows registry values and keys under a main path relative to a base
 * key, which is HKEY_LOCAL_MACHINE unless another key is given. Every access combines the main
 * path with an optional subpath through GetFullPath. Reads fall back to the given default when the
 * key or value is missing or the read fails, and writes create missing keys and report any failure
 * as false. The delete methods return quietly when the key they open is missing; other errors are
 * not caught.
 */
using System;
using Microsoft.Win32;

namespace Evberen.XO.Utility.Settings
{
    //
    // Class to handle Registry
    //
    public class Registry
    {
        public const string KEY_EVBEREN = @"Software\Evberen";
        public const string KEY_ZALLANEX_ELECTRIC = @"Software\Zallanex Electric";

        /// <summary>
        /// Binds one of the two predefined main paths to HKEY_LOCAL_MACHINE.
        /// </summary>
        public static Registry CreateEvberenRegistry()
        {
            return new Registry(KEY_EVBEREN);
        }

        public static Registry CreateZallanexElectricRegistry()
        {
            return new Registry(KEY_ZALLANEX_ELECTRIC);
        }

        /// <summary>
        /// Same main path, but under a caller-supplied base key.
        /// </summary>
        public static Registry CreateEvberenRegistry(RegistryKey registryKey)
        {
            return new Registry(KEY_EVBEREN, registryKey);
        }

        public Registry(string mainPath)
            : this(mainPath, Microsoft.Win32.Registry.LocalMachine)
        {
        }

        /// <summary>
        /// Backslash-separated path relative to registryKey; every read, write and delete starts
        /// from it.
        /// </summary>
        private string mainPath = "";
        /// <summary>
        /// Base key under which all paths are opened; this class opens subkeys from it but never
        /// closes it.
        /// </summary>
        private RegistryKey registryKey;

        public Registry(string mainPath, RegistryKey registryKey)
        {
            this.mainPath = mainPath;
            this.registryKey = registryKey;
        }

        public string MainPath
        {
            get { return mainPath; }
            // Changing the path redirects all later calls of this instance.
            set { mainPath = value; }
        }

        //
        // Methoden
        //

        public object GetValue(string name, object defaultValue)
        {
            return GetValueAsObject(null, name, defaultValue);
        }

        public int GetValue(string name, int defaultValue)
        {
            // The unboxing cast throws InvalidCastException, uncaught, when the stored value is
            // not an int, for example a string value.
            return (int)GetValueAsObject(null, name, defaultValue);
        }

        public string GetValue(string name, string defaultValue)
        {
            // The "as" cast gives null, not the default, when the stored value exists but is not a
            // string.
            return GetValueAsObject(null, name, defaultValue) as string;
        }

        public string GetValue(string subPath, string name, string defaultValue)
        {
            return GetValueAsObject(subPath, name, defaultValue) as string;
        }

        public int GetValue(string subPath, string name, int defaultValue)
        {
            return (int)GetValueAsObject(subPath, name, defaultValue);
        }

        public object GetValue(string subPath, string name, object defaultValue)
        {
            return GetValueAsObject(subPath, name, defaultValue);
        }

        //
        // Schreiben eines Eintrags
        //

        public bool SetValue(string name, int value)
        {
            return SetValueAsObject(null, name, value);
        }

        public bool SetValue(string name, string value)
        {
            return SetValueAsObject(null, name, value);
        }

        public bool SetValue(string subPath, string name, object value)
        {
            return SetValueAsObject(subPath, name, value);
        }

        public void Delete()
        {
            // At least two segments are needed so that a parent key exists. For example,
            // "Software\X" splits into parent "Software" and key "X".
            if (mainPath == null ||
                mainPath.Split('\\').Length < 2)
            {
                throw new ArgumentOutOfRangeException();
            }

            int idx = mainPath.LastIndexOf('\\');

            string parentPath = mainPath.Substring(0, idx);
            string key = mainPath.Substring(idx + 1);

            // Without the parent there is nothing to delete.
            using (RegistryKey registryKey = this.registryKey.OpenSubKey(parentPath, true))
            {
                if (registryKey == null)
                {
                    return;
                }

                // Removes the key together with all keys and values below it.
                registryKey.DeleteSubKeyTree(key);
            }
        }

        /// <summary>Delete all subkeys of this path</summary>
        public void DeleteSubKeys()
        {
            using (RegistryKey pathKey = this.registryKey.OpenSubKey(mainPath, true))
            {
                // A missing main key has no subkeys to delete.
                if (pathKey == null)
                {
                    return;
                }

                // The names are read first, then each subtree is deleted in turn.
                string []subkeys =  pathKey.GetSubKeyNames();

                foreach (string subkey in subkeys)
                {
                    pathKey.DeleteSubKeyTree(subkey);
                }
            }
        }

        public void DeleteSubKeys(string subPath)
        {
            using (RegistryKey pathKey = this.registryKey.OpenSubKey(mainPath, true))
            {
                if (pathKey == null)
                {
                    return;
                }

                // subPath is taken relative to the main key, not to the base key.
                pathKey.DeleteSubKeyTree(subPath);
            }
        }

        public void DeleteValue( string subPath, string name )
        {
            // A missing path holds no value, so nothing is created or deleted.
            using (RegistryKey pathKey = registryKey.OpenSubKey(GetFullPath(subPath), true))
            {
                // The value is checked first because RegistryKey.DeleteValue(name) throws when the
                // value does not exist.
                if (pathKey != null && pathKey.GetValue(name) != null)
                {
                    pathKey.DeleteValue(name);
                }
            }
        }

        //
        // Members
        //

        /// <summary>Sets a value in the registry.</summary>
        /// <param name="subPath">Specific subpath.</param>
        /// <param name="name">Name of the value, e.g. IP-Adress.</param>
        /// <param name="value">Value to be set.</param>
        private bool SetValueAsObject(string subPath, string name, object value)
        {
            try
            {
                // For example, main path "Software\A" with subPath "B" gives the segments
                // "Software", "A" and "B".
                string[] fullPaths = GetFullPath(subPath).Split('\\');

                RegistryKey tempKey = this.registryKey;
                for (int i = 0; i < fullPaths.Length; i++)
                {
                    RegistryKey parentKey = tempKey;
                    // CreateSubKey opens the key if it exists and creates it otherwise, in both
                    // cases with write access.
                    tempKey = tempKey.CreateSubKey(fullPaths[i]);
                    // Each intermediate key is closed once its child is open; the base key stays.
                    if (parentKey != this.registryKey)
                    {
                        parentKey.Close();
                    }
                }
                // Only the innermost key is left open at this point, and it is disposed after the
                // write.
                using (tempKey)
                {
                    tempKey.SetValue(name, value);
                }
                return true;
            }
            catch
            {
            }
            // Any failure, such as missing write access, is reported as false.
            return false;
        }

        /// <summary>Gets a value from the registry.</summary>
        /// <param name="subPath">Specific subpath.</param>
        /// <param name="name">Name of the value, e.g. IP-Adress.</param>
        /// <param name="defaultValue">Value returned if the entry does not exist.</param>
        /// <returns>Value of the entry.</returns>
        private object GetValueAsObject(string subPath, string name, object defaultValue)
        {
            try
            {
                // The key is opened read-only, and a missing path gives null rather than an
                // exception.
                using (RegistryKey pathKey = registryKey.OpenSubKey(GetFullPath(subPath)))
                {
                    if (pathKey == null)
                    {
                        return defaultValue;
                    }

                    // The default is returned when the key exists but the value does not.
                    return pathKey.GetValue(name, defaultValue);
                }

            }
            catch
            {
            }
            return defaultValue;
        }

        private string GetFullPath(string subPath)
        {
            string fullPath = mainPath;
            // A null or empty subPath yields the main path alone.
            if (subPath != null && subPath.Length > 0)
            {
                fullPath += "\\" + subPath;
            }
            return fullPath;
        }


    }
}
