/*
 * Resolves the path of the online help file, localized by the current UI culture's two-letter
 * language code. It prefers a path configured relative to the application's startup folder and
 * otherwise builds one from registry entries.
 */
namespace Evberen.XO.Utility.Help
{
    using System.Configuration;
    using System.IO;
    using System.Threading;
    using Microsoft.Win32;

    public static class PacDrive3OnlineHelp
    {
        public static string Url
        {
            get
            {
                // A configured relative path takes priority, and when it is present the registry
                // is never consulted.
                string path = ConfigurationManager.AppSettings["OnlineHelpNeutralLanguageRelativePath"];
                if (path != null)
                {
                    string neutralLanguageFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath, path);
                    // The language code goes before the extension: with "Help\Main.chm" and a
                    // German UI this gives "Main.de.chm" in the same folder.
                    string languageFileName = Path.GetFileNameWithoutExtension(neutralLanguageFilePath)
                        + "."
                        + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName
                        + Path.GetExtension(neutralLanguageFilePath);
                    string helpFilePath = Path.Combine(Path.GetDirectoryName(neutralLanguageFilePath), languageFileName);
                    if (File.Exists(helpFilePath))
                    {
                        return helpFilePath;
                    }
                    else
                    {
                        // The neutral path is returned without checking that it exists.
                        return neutralLanguageFilePath;
                    }
                }

                // Prepare search in registry
                // Both registry keys are closed on every return.
                using (RegistryKey installKey = Registry.LocalMachine.OpenSubKey("Software\\JaldeMex\\PacDrive3 OnlineHelp"))
                {
                    if (installKey == null)
                    {
                        // Each missing key, value or setting on this branch yields null.
                        return null;
                    }

                    string installDirPath = installKey.GetValue("InstallDir") as string;
                    if (installDirPath == null)
                    {
                        return null;
                    }

                    string version = ConfigurationManager.AppSettings["OnlineHelpVersion"];
                    if (version == null)
                    {
                        return null;
                    }

                    // The OnlineHelpVersion setting names a subkey of the install key, and that
                    // subkey holds the value named by EntryCHM.
                    using (RegistryKey versionKey = installKey.OpenSubKey(version))
                    {
                        if (versionKey == null)
                        {
                            return null;
                        }

                        string entryChmValueName = ConfigurationManager.AppSettings["EntryCHM"];
                        if (entryChmValueName == null)
                        {
                            return null;
                        }

                        string entryChmPath = versionKey.GetValue(entryChmValueName) as string;
                        if (entryChmPath == null)
                        {
                            return null;
                        }

                        string languageCode = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                        // The result is built as InstallDir\version\language\entry and is not
                        // checked for existence. For example, "C:\Help", "V1", "fr" and "Main.chm"
                        // give "C:\Help\V1\fr\Main.chm".
                        string onlineHelpFilePath = Path.Combine(installDirPath, version);
                        onlineHelpFilePath = Path.Combine(onlineHelpFilePath, languageCode);
                        onlineHelpFilePath = Path.Combine(onlineHelpFilePath, entryChmPath);
                        return onlineHelpFilePath;
                    }
                }
            }
        }
    }
}
