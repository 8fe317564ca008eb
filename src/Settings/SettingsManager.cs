/*
 * Holds process-wide settings stores that are created on first use: an all-users XML file, a
 * per-user XML file, and registry stores under LocalMachine and CurrentUser, all located from a
 * shared application name and version. Every store getter and the name and version accessors run
 * under one static lock. SetPath repoints each store that already exists whenever the name or
 * version changes, so setting them before or after first use both take effect. Helpers build
 * per-assembly settings file paths, save or load both files together, and persist or restore a
 * form's bounds and window state under one settings group.
 */
using Evberen.XO.Utility.Files.Xml;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System;

namespace Evberen.XO.Utility.Settings
{
    public sealed class SettingsManager
    {
        /// <summary>
        /// Guards lazy creation of the four stores and every read and write of applicationName and
        /// version; SetPath takes no lock of its own and relies on its callers holding this one.
        /// </summary>
        private static object settingsManagerLock = new object();
        /// <summary>
        /// These defaults go into every path until ApplicationName or Version is assigned.
        /// </summary>
        private static string applicationName = "";
        private static string version = "0.0.0.0";
        /// <summary>
        /// Group under which form bounds and window state are stored and read.
        /// </summary>
        private const string ApplicationPositionGroupName = "applicationposition";

        private SettingsManager(){
        }

        private static FileSettings allUsersInstance;
        public static FileSettings AllUsersFile
        {
            get
            {
                // Holding the lock means concurrent first accesses create only one instance.
                lock (settingsManagerLock)
                {
                    if (allUsersInstance == null)
                    {
                        allUsersInstance = new FileSettings();
                        // SetPath runs after the field is assigned, so the new instance receives
                        // its path and application name; other stores that already exist get the
                        // same values they already hold.
                        SetPath(applicationName, version);
                        allUsersInstance.RootNodeName = "settings";
                    }

                    return allUsersInstance;
                }
            }
        }

        private static RegistrySettings allUsersRegistryInstance;
        public static RegistrySettings AllUsersRegistry
        {
            get
            {
                lock (settingsManagerLock)
                {
                    if (allUsersRegistryInstance == null)
                    {
                        // The path is computed here because SetPath only updates stores that
                        // already exist; later name or version changes repoint this store through
                        // SetPath.
                        allUsersRegistryInstance = new RegistrySettings(
                            EvberenPreferences.GetEvberenRegistryPath(applicationName, version),
                            Microsoft.Win32.Registry.LocalMachine);
                    }

                    return allUsersRegistryInstance;
                }
            }
        }

        /// <summary>
        /// The parameters shadow the static fields of the same names. A store that is still null is
        /// skipped and gets its path from its own getter when created. The file stores get a fixed
        /// file name appended to the data path, for example the per-user data path plus
        /// \User.Settings.xml.
        /// </summary>
        private static void SetPath(string applicationName, string version)
        {
            if (allUsersInstance != null)
            {
                allUsersInstance.Path = EvberenPreferences.GetPacDrive3ToolsAllUsersApplicationDataPath(applicationName, version) + @"\Settings.xml";
                allUsersInstance.ApplicationName = applicationName;
            }

            if (userInstance != null)
            {
                userInstance.Path = EvberenPreferences.GetPacDrive3ToolsUserApplicationDataPath(applicationName, version) + @"\User.Settings.xml";
                userInstance.ApplicationName = applicationName;
            }

            // Both registry stores use the same subkey path; they differ only in the root hive
            // chosen when each is created.
            if (allUsersRegistryInstance != null)
            {
                allUsersRegistryInstance.Path = EvberenPreferences.GetEvberenRegistryPath(applicationName, version);
            }

            if (userRegistryInstance != null)
            {
                userRegistryInstance.Path = EvberenPreferences.GetEvberenRegistryPath(applicationName, version);
            }
        }

        private static FileSettings userInstance;
        public static FileSettings UserFile
        {
            get
            {
                lock (settingsManagerLock)
                {
                    if (userInstance == null)
                    {
                        userInstance = new FileSettings();
                        SetPath(applicationName, version);
                        userInstance.RootNodeName = "settings";
                    }

                    return userInstance;
                }
            }
        }

        private static RegistrySettings userRegistryInstance;
        public static RegistrySettings UserRegistry
        {
            get
            {
                lock (settingsManagerLock)
                {
                    if (userRegistryInstance == null)
                    {
                        // Same subkey as AllUsersRegistry but under CurrentUser, so each user has
                        // a separate copy.
                        userRegistryInstance = new RegistrySettings(
                            EvberenPreferences.GetEvberenRegistryPath(applicationName, version),
                            Microsoft.Win32.Registry.CurrentUser);
                    }

                    return userRegistryInstance;
                }
            }
        }

        public static string ApplicationName
        {
            get
            {
                lock (settingsManagerLock)
                {
                    return applicationName;
                }
            }

            set
            {
                lock (settingsManagerLock)
                {
                    // Assigning while holding the lock means no getter can create a store between
                    // this field change and SetPath repointing the existing stores.
                    applicationName = value;
                    SetPath(applicationName, version);
                }
            }
        }

        public static string Version
        {
            get
            {
                lock (settingsManagerLock)
                {
                    return version;
                }
            }
            set
            {
                lock (settingsManagerLock)
                {
                    version = value;
                    SetPath(applicationName, version);
                }
            }
        }

        public static FileSettings CreateLocalFileSettings(Assembly assembly)
        {
            // Determine path of file settings file
            string applicationPath = assembly.Location;
            // Appends to the full file name, extension included, so C:\App\Tool.exe gives
            // C:\App\Tool.exe.Settings.xml in the assembly's own folder.
            string fileSettingsFileName = Path.GetFileName(applicationPath) + ".Settings.xml";
            string fileSettingsPath = Path.Combine(Path.GetDirectoryName(applicationPath), fileSettingsFileName);

            // Load settings in file settings file
            return new FileSettings(fileSettingsPath);
        }

        public static FileSettings CreateCommonFileSettings(Assembly assembly, string productName) 
        {
            // Determine path of file settings file
            string applicationPath = assembly.Location;

            // The file version from the assembly file's version resource, not the assembly
            // version, selects the common folder, so each file version gets its own settings file.
            FileVersionInfo applicationFileInfo = FileVersionInfo.GetVersionInfo(applicationPath);

            // The result is that folder, then the assembly file name, then .Settings.xml, for
            // example folder\Tool.exe.Settings.xml.
            string fileSettingsFileName = Path.Combine(EvberenPreferences.GetEvberenCommonProgramFilesPath(productName, applicationFileInfo.FileVersion),
                Path.GetFileName(applicationPath)) +".Settings.xml";
            
            // Load settings in file settings file
            return new FileSettings(fileSettingsFileName);
        }

        public static void SaveAll()
        {
            // Accessing the two properties creates either store if it does not exist yet.
            UserFile.Save();
            AllUsersFile.Save();
        }

        /// <summary>
        /// Saves to the paths SetPath would build for the given name and version instead of the
        /// stored ones; the static name and version stay unchanged.
        /// </summary>
        public static void SaveAll(string applicationName, string version)
        {
            UserFile.Save(EvberenPreferences.GetPacDrive3ToolsUserApplicationDataPath(applicationName, version) + @"\User.Settings.xml");
            AllUsersFile.Save(EvberenPreferences.GetPacDrive3ToolsAllUsersApplicationDataPath(applicationName, version) + @"\Settings.xml");
        }

        public static void LoadAll()
        {
            // Each load has its own try block, so a failure on the user file does not stop the
            // all-users file from loading; every exception is discarded, so callers cannot tell
            // whether either file loaded.
            try
            {
                UserFile.Load();
            }
            catch
            { }

            try
            {
                AllUsersFile.Load();
            }
            catch
            { }
        }

        /// <summary>
        /// Loads from the paths built for the given name and version, discarding errors for each
        /// file separately, as LoadAll() does.
        /// </summary>
        public static void LoadAll(string applicationName, string version)
        {
            try
            {
                UserFile.Load(EvberenPreferences.GetPacDrive3ToolsUserApplicationDataPath(applicationName, version) + @"\User.Settings.xml");
            }
            catch
            { }

            try
            {
                AllUsersFile.Load(EvberenPreferences.GetPacDrive3ToolsAllUsersApplicationDataPath(applicationName, version) + @"\Settings.xml");
            }
            catch
            { }
        }

		/// <summary>
		/// Bounds are stored only in Normal state, so a maximized or minimized form keeps its last
		/// normal bounds in settings, while windowstate records the enum name such as Maximized or
		/// Minimized.
		/// </summary>
		public static void SetSettingsFromFormPosition(ISettings settings, Form form)
		{
			// Store last form position (if window is normal)
			if (form.WindowState == FormWindowState.Normal)
			{
				settings.Set(ApplicationPositionGroupName, "left", form.Left);
				settings.Set(ApplicationPositionGroupName, "top", form.Top);
				settings.Set(ApplicationPositionGroupName, "width", form.Width);
				settings.Set(ApplicationPositionGroupName, "height", form.Height);
			}

			settings.Set(ApplicationPositionGroupName, "windowstate", form.WindowState.ToString());
		}

		public static void SetFormPositionFromSettings(ISettings settings, Form form, int defaultLeft, int defaultTop, int defaultWidth, int defaultHeight)
		{
			// A manual start position makes the form use the bounds assigned below instead of
			// choosing its own location.
			form.StartPosition = FormStartPosition.Manual;
			// If any step throws while reading or applying the settings, the catch block falls
			// back to the default bounds in Normal state.
			try
			{
				// Determine previous form position
				Rectangle loadedBounds = new Rectangle(
					settings.Get(ApplicationPositionGroupName, "left", defaultLeft),
					settings.Get(ApplicationPositionGroupName, "top", defaultTop),
					settings.Get(ApplicationPositionGroupName, "width", defaultWidth),
					settings.Get(ApplicationPositionGroupName, "height", defaultHeight));

				// Determine screen size
				int minLeft = Int32.MaxValue;
				int minTop = Int32.MaxValue;
				int maxRight = Int32.MinValue;
				int maxBottom = Int32.MinValue;

				// Builds the bounding box of all monitors. Two 1920x1080 screens side by side from
				// the origin give 0,0 to 3840,1080; gaps between unevenly sized monitors still
				// count as inside.
				foreach (Screen screen in Screen.AllScreens)
				{
					if (screen.Bounds.Left < minLeft)
						minLeft = screen.Bounds.Left;
					if (screen.Bounds.Top < minTop)
						minTop = screen.Bounds.Top;
					if (screen.Bounds.Right > maxRight)
						maxRight = screen.Bounds.Right;
					if (screen.Bounds.Bottom > maxBottom)
						maxBottom = screen.Bounds.Bottom;
				}

				// Check if window is visible on the current screen bounds
				Rectangle screenBounds = new Rectangle(minLeft, minTop, maxRight - minLeft, maxBottom - minTop);

				// Modify loaded bounds until windows fits screen bounds
				Rectangle finalBounds = loadedBounds;

				// Each axis is corrected on its own: an oversized window is shrunk to the box and
				// moved to its edge, otherwise it is shifted back inside. Example: loaded
				// -100,50,800,600 against the 3840x1080 box has Left below 0, so it is offset by
				// 100 to 0,50,800,600; top 50 and bottom 650 already fit, so Y stays.
				if (!screenBounds.Contains(loadedBounds))
				{
					if (finalBounds.Width > screenBounds.Width)
					{
						finalBounds.Width = screenBounds.Width;
						finalBounds.X = screenBounds.Left;
					}
					else if (finalBounds.Left < screenBounds.Left)
						finalBounds.Offset(screenBounds.Left - loadedBounds.Left, 0);
					else if (loadedBounds.Right > screenBounds.Right)
						finalBounds.Offset(screenBounds.Right - loadedBounds.Right, 0);

					// The vertical pass mirrors the horizontal one; its offsets use loadedBounds,
					// whose Y and height the horizontal pass never changes.
					if (finalBounds.Height > screenBounds.Height)
					{
						finalBounds.Height = screenBounds.Height;
						finalBounds.Y = screenBounds.Top;
					}
					else if (finalBounds.Top < screenBounds.Top)
						finalBounds.Offset(0, screenBounds.Top - loadedBounds.Top);
					else if (loadedBounds.Bottom > screenBounds.Bottom)
						finalBounds.Offset(0, screenBounds.Bottom - loadedBounds.Bottom);
				}

				form.Bounds = finalBounds;

				// We have to set maximized state at the end, so that bounds are still defined when window is restored
				string state = settings.Get(ApplicationPositionGroupName, "windowstate", "normal");

				// Case-insensitive match against the text SetSettingsFromFormPosition writes; any
				// other value, Minimized included, restores as Normal, so the form never starts
				// minimized.
				if(String.Compare(state, "maximized", true) == 0)
					form.WindowState = FormWindowState.Maximized;
				else
					form.WindowState = FormWindowState.Normal;
			}
			catch
			{
				// The defaults are applied without being checked against the screen bounds.
				form.Bounds = new Rectangle(defaultLeft, defaultTop, defaultWidth, defaultHeight);
				form.WindowState = FormWindowState.Normal;
			}
		}
    }
}
