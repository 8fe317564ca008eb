/*
 * Tests the settings stores against real files and the registry. FileSettings XML files are
 * checked through save, load, handlers and watching. Registry and RegistrySettings are checked
 * under a GUID-named key, and the static SettingsManager is checked for its paths and form
 * position helpers, along with FilenameCreator and UserConfig. Each test instance gets its own
 * temp directory. Dispose removes that directory and the whole shared test key tree, passing false
 * so that a missing tree does not throw.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Files.Xml;
using Evberen.XO.Utility.Settings;
using Xunit;
using static Evberen.XO.Utility.Defines.Hardware;
using Win32Registry = Microsoft.Win32.Registry;

namespace Evberen.XO.Utility.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string directory = FileHelper.GetTempDirectory();
        private readonly string testKey = @"Software\EvberenTests\" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            FileHelper.DeleteDirectory(directory);
            Win32Registry.CurrentUser.DeleteSubKeyTree(@"Software\EvberenTests", false);
        }

        [Fact]
        public void FileSettingsKeepValuesAndNodesAcrossSaveAndLoad()
        {
            string path = Path.Combine(directory, "sub", "settings.xml");
            FileSettings settings = new FileSettings(path);
            settings.Set("window", "title", "Main");
            settings.Set("window", "width", 640);
            settings.Set("window", "empty", null);
            settings.Set("other", "gone", "x");
            // Group and parameter names containing quotes and apostrophes must survive saving and
            // loading.
            settings.Set("it's", "say \"hi\", it's", "quoted");
            XmlDocument source = new XmlDocument();
            source.LoadXml("<list><entry>1</entry></list>");
            // The node is kept beside the plain value of the same group and parameter, and each
            // reads back on its own.
            settings.SetNode("window", "title", source.DocumentElement);
            settings.Delete("other");

            settings.Save();
            FileSettings loaded = new FileSettings(path);
            loaded.Load();

            Assert.Equal("Main", loaded["window", "title"]);
            Assert.Equal("quoted", loaded["it's", "say \"hi\", it's"]);
            Assert.Equal(640, loaded.Get("window", "width", 0));
            // Get with an int default on the text "Main" returns the default instead of failing.
            Assert.Equal(7, loaded.Get("window", "title", 7));
            // The null set earlier reads back as an empty string, not as the default.
            Assert.Equal("", loaded.Get("window", "empty", "default"));
            Assert.Equal("default", loaded.Get("other", "gone", "default"));
            Assert.Equal("<list><entry>1</entry></list>", loaded.GetNode("window", "title").OuterXml);
            loaded.DeleteNode("window", "title");
            Assert.Null(loaded.GetNode("window", "title"));
            // DeleteNode removed only the node; the plain value stays until Delete is called for
            // that parameter.
            Assert.Equal("Main", loaded["window", "title"]);
            loaded.Delete("window", "title");
            Assert.Null(loaded["window", "title"]);
            // Delete without arguments clears every group.
            loaded.Delete();
            Assert.Equal(0, loaded.Get("window", "width", 0));
        }

        [Fact]
        public void FileSettingsLoadOnceUnlessSingleLoadIsOff()
        {
            string path = Path.Combine(directory, "settings.xml");
            // SaveEverySetCommand writes the file on each Set, so the second Set reaches disk
            // without an explicit Save.
            FileSettings writer = new FileSettings(path) { SaveEverySetCommand = true };
            writer.Set("g", "p", "first");
            FileSettings reader = new FileSettings(path);
            reader.Load();
            writer.Set("g", "p", "second");

            // While SingleLoad is on, a second Load is ignored and the old value stays. Only after
            // it is turned off does Load read the file again.
            reader.Load();
            Assert.Equal("first", reader["g", "p"]);
            reader.SingleLoad = false;
            reader.Load();
            Assert.Equal("second", reader["g", "p"]);
            Assert.Throws<FileNotFoundException>(() => reader.Load(Path.Combine(directory, "missing.xml")));
        }

        [Fact]
        public void FileSettingsHandlersCanReplaceLoadAndSave()
        {
            string path = Path.Combine(directory, "settings.xml");
            FileSettings settings = new FileSettings(path) { SingleLoad = false };
            settings.Set("g", "p", "kept");
            EvberenXmlDocument replacement = new EvberenXmlDocument("settings");
            // Setting CancelLoadSave to false lets the save go ahead. The BeforeLoad handler then
            // supplies an empty replacement document, which wins over the file's contents.
            settings.BeforeSave += (sender, args) => args.CancelLoadSave = false;
            settings.Save();
            settings.BeforeLoad += (sender, args) => args.XmlDataDocument = replacement;

            settings.Load();

            Assert.Null(settings["g", "p"]);
            Assert.Contains("kept", File.ReadAllText(path));
            string saved = File.ReadAllText(path);
            FileSettings cancelled = new FileSettings(path);
            cancelled.Set("g", "p", "changed");
            // A BeforeSave subscriber that leaves the arguments untouched is expected to cancel
            // the save, so the file keeps its earlier text.
            cancelled.BeforeSave += (sender, args) => { };
            cancelled.Save();
            Assert.Equal(saved, File.ReadAllText(path));
        }

        [Fact]
        public void FileSettingsReportChangesOfAWatchedFile()
        {
            string path = Path.Combine(directory, "watched.xml");
            FileSettings settings = new FileSettings(path);
            settings.Save();
            ManualResetEvent changed = new ManualResetEvent(false);
            settings.SettingsFileChanged += (sender, args) => changed.Set();

            // Watching is switched on and off twice to show that it restarts. After Dispose,
            // appends must raise no event within a second.
            Assert.True(WatchSeesAChange(settings, path, changed));
            Assert.True(WatchSeesAChange(settings, path, changed));
            settings.WatchFileChanges = true;
            Thread.Sleep(500);
            settings.Dispose();

            changed.Reset();
            File.AppendAllText(path, " ");
            Assert.False(changed.WaitOne(1000));

            string relative = Guid.NewGuid().ToString("N") + ".xml";
            // A bare relative name is watched in the current directory. The finally block deletes
            // it because it lies outside the temp directory.
            FileSettings inCurrentDirectory = new FileSettings(relative);
            inCurrentDirectory.Save();
            inCurrentDirectory.SettingsFileChanged += (sender, args) => changed.Set();
            try
            {
                Assert.True(WatchSeesAChange(inCurrentDirectory, relative, changed));
            }
            finally
            {
                File.Delete(relative);
            }
        }

        /// <summary>
        /// Turns watching on and appends a space up to 50 times, waiting 100 ms before and after
        /// each append, because the watcher may not report the first changes at once. It then turns
        /// watching off and returns whether the event fired.
        /// </summary>
        private static bool WatchSeesAChange(FileSettings settings, string path, ManualResetEvent changed)
        {
            changed.Reset();
            settings.WatchFileChanges = true;
            bool seen = false;
            for (int i = 0; i < 50 && !seen; i++)
            {
                Thread.Sleep(100);
                File.AppendAllText(path, " ");
                seen = changed.WaitOne(100);
            }
            settings.WatchFileChanges = false;
            return seen;
        }

        [Fact]
        public void RegistryKeepsValuesUnderMainAndSubPaths()
        {
            Registry registry = new Registry(testKey, Win32Registry.CurrentUser);

            // Two-argument SetValue writes under the main key; the three-argument form takes a
            // sub-path such as a\b first.
            Assert.True(registry.SetValue("count", 3));
            Assert.True(registry.SetValue("name", "main"));
            Assert.True(registry.SetValue(@"a\b", "deep", "value"));
            registry.SetValue("c", "x", "1");

            Assert.Equal(3, registry.GetValue("count", 0));
            Assert.Equal("main", registry.GetValue("name", "default"));
            Assert.Equal("value", registry.GetValue(@"a\b", "deep", "default"));
            Assert.Equal("default", registry.GetValue("missing", "x", "default"));
            // Reading the stored string with an int default throws InvalidCastException instead of
            // returning the default.
            Assert.Throws<InvalidCastException>(() => registry.GetValue("name", 0));
            registry.DeleteValue(@"a\b", "deep");
            Assert.Equal("default", registry.GetValue(@"a\b", "deep", "default"));
            registry.DeleteSubKeys("c");
            Assert.Null(registry.GetValue("c", "x", null));
            // DeleteSubKeys without a name empties the key but keeps it; Delete removes the key
            // itself.
            registry.DeleteSubKeys();
            Assert.Empty(Win32Registry.CurrentUser.OpenSubKey(testKey).GetSubKeyNames());
            registry.Delete();
            Assert.Null(Win32Registry.CurrentUser.OpenSubKey(testKey));
            // Deletes on keys that no longer exist are expected to do nothing, and deleting a
            // missing deeper key does not recreate its parents.
            registry.DeleteValue("c", "x");
            registry.DeleteSubKeys();
            registry.DeleteSubKeys("c");
            new Registry(testKey + @"\a\b", Win32Registry.CurrentUser).Delete();
            Assert.Null(Win32Registry.CurrentUser.OpenSubKey(testKey));
            // Deleting the top-level Software key is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Registry("Software", Win32Registry.CurrentUser).Delete());
        }

        [Fact]
        public void RegistrySettingsStoreGroupsAsSubKeys()
        {
            RegistrySettings settings = new RegistrySettings(testKey, Win32Registry.CurrentUser);

            settings.Set("group", "size", 12);
            settings["group", "name"] = "n";

            Assert.Equal(12, settings.Get("group", "size", 0));
            Assert.Equal("n", settings["group", "name"]);
            // A group that was never written yields the default.
            Assert.Equal(5, settings.Get("other", "size", 5));
            settings.Delete("group", "size");
            Assert.Equal(5, settings.Get("group", "size", 5));
            // Deleting a group removes all of its parameters.
            settings.Delete("group");
            Assert.Null(settings["group", "name"]);
            // When built on a key opened without write access, the settings refuse writes with
            // InvalidOperationException.
            RegistrySettings readOnly = new RegistrySettings(testKey, Win32Registry.CurrentUser.OpenSubKey("Software", false));
            Assert.Throws<InvalidOperationException>(() => readOnly["group", "name"] = "n");
        }

        [Fact]
        public void SettingsManagerStoresFollowApplicationNameAndVersion()
        {
            string name = "EvberenTest" + Guid.NewGuid().ToString("N");
            string userFolder = EvberenPreferences.GetPacDrive3ToolsUserApplicationDataPath(name, "2.3");
            string allUsersFolder = EvberenPreferences.GetPacDrive3ToolsAllUsersApplicationDataPath(name, "2.3");
            try
            {
                SettingsManager.ApplicationName = name;
                // The four-part version is cut to its first two parts in every path, and both
                // registry stores share one path.
                SettingsManager.Version = "2.3.4.5";

                Assert.Equal(userFolder + @"\User.Settings.xml", SettingsManager.UserFile.Path);
                Assert.Equal(allUsersFolder + @"\Settings.xml", SettingsManager.AllUsersFile.Path);
                Assert.Equal(@"Software\Evberen\" + name + @"\2.3", SettingsManager.UserRegistry.Path);
                Assert.Equal(SettingsManager.UserRegistry.Path, SettingsManager.AllUsersRegistry.Path);
                SettingsManager.UserFile.Set("g", "p", "user");
                SettingsManager.AllUsersFile.Set("g", "p", "all");
                SettingsManager.SaveAll();
                // After a second copy is saved under version 9.1, the in-memory user settings are
                // cleared and reloading is allowed. The value read afterwards must therefore come
                // from the files saved for 9.1.
                SettingsManager.SaveAll(name, "9.1");
                SettingsManager.UserFile.SingleLoad = false;
                SettingsManager.UserFile.Delete();

                SettingsManager.LoadAll(name, "9.1");

                Assert.Equal("user", SettingsManager.UserFile["g", "p"]);
                Assert.Equal("settings", new FileSettings(userFolder + @"\User.Settings.xml").RootNodeName);
                // Groups and parameters are stored as component and parameter elements under the
                // settings root.
                Assert.Equal("all", FileHelper.LoadXml(EvberenPreferences.GetPacDrive3ToolsAllUsersApplicationDataPath(name, "9.1") + @"\Settings.xml").SelectSingleNode("settings/component/parameter").InnerText);
            }
            finally
            {
                // Removes the parent folder of the user and all-users folders for both versions,
                // whether or not the test got that far.
                foreach (string version in new[] { "2.3", "9.1" })
                {
                    FileHelper.TryToDeleteDirectory(Path.GetDirectoryName(EvberenPreferences.GetPacDrive3ToolsUserApplicationDataPath(name, version)));
                    FileHelper.TryToDeleteDirectory(Path.GetDirectoryName(EvberenPreferences.GetPacDrive3ToolsAllUsersApplicationDataPath(name, version)));
                }
            }
        }

        [Fact]
        public void FormPositionIsSavedAndRestoredOntoTheScreen()
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            FileSettings settings = new FileSettings(Path.Combine(directory, "form.xml"));
            using (Form form = new Form())
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = new Rectangle(screen.Left + 10, screen.Top + 20, 200, 100);
                // Stores the bounds and window state of a form placed 10 and 20 pixels inside the
                // primary screen.
                SettingsManager.SetSettingsFromFormPosition(settings, form);
            }
            Assert.Equal(screen.Left + 10, settings.Get("applicationposition", "left", 0));
            Assert.Equal("Normal", settings["applicationposition", "windowstate"]);

            using (Form form = new Form())
            {
                SettingsManager.SetFormPositionFromSettings(settings, form, 0, 0, 50, 50);
                Assert.Equal(new Rectangle(screen.Left + 10, screen.Top + 20, 200, 100), form.Bounds);
            }

            // A left of Right-100 with width 200 would overhang the screen by 100, and a top of
            // Top-30 lies above it. The later restore is expected to pull the form back to
            // Right-200 and Top.
            settings.Set("applicationposition", "left", screen.Right - 100);
            settings.Set("applicationposition", "top", screen.Top - 30);
            // The uppercase state text must still be read as Maximized.
            settings.Set("applicationposition", "windowstate", "MAXIMIZED");
            using (Form form = new Form())
            {
                SettingsManager.SetFormPositionFromSettings(settings, form, 0, 0, 50, 50);
                Assert.Equal(FormWindowState.Maximized, form.WindowState);
                Assert.Equal(FormStartPosition.Manual, form.StartPosition);
            }

            settings.Set("applicationposition", "windowstate", "Normal");
            using (Form form = new Form())
            {
                SettingsManager.SetFormPositionFromSettings(settings, form, 0, 0, 50, 50);
                Assert.Equal(new Rectangle(screen.Right - 200, screen.Top, 200, 100), form.Bounds);
            }
        }

        [Fact]
        public void FilenameCreatorFillsThePlaceholders()
        {
            XmlDocument userInfo = new XmlDocument();
            userInfo.LoadXml("<user><username>anna</username><machinename>m1</machinename></user>");
            // An existing file with counter 1 makes the next name use counter 2. The user info has
            // no hardware code, so that placeholder is left empty.
            File.WriteAllText(Path.Combine(directory, "anna_m1__C400_1.2.3.4_1.txt"), "");

            string name = new FilenameCreator("<username>_<machinename>_<hardwarecode>_<controllertype>_<firmwareversion>_<counter>.txt",
                userInfo.DocumentElement, ControllerTargetTypes.C400, new Version(1, 2, 3, 4)).GetNextName(directory);
            // Without user info, controller type or firmware, those placeholders become Unknown;
            // date and time are filled in as dash-separated numbers.
            string plain = new FilenameCreator("<controllertype>-<firmwareversion>-<date>-<time>").GetNextName(directory);

            Assert.Equal("anna_m1__C400_1.2.3.4_2.txt", name);
            Assert.Matches(@"^Unknown-Unknown-\d{4}-\d{2}-\d{2}-\d{2}-\d{2}-\d{2}$", plain);
            // Characters not allowed in file names, such as ':', '?' and '/' in a pattern, are
            // replaced with x. A counter starts at 1 when no existing file matches.
            Assert.Equal("axbxc", new FilenameCreator("").ReplaceNotAllowedFileSign("a:b?c", "x"));
            Assert.Equal("ax1.log", new FilenameCreator("a/<counter>.log").GetNextName(directory));
            Assert.Equal("axb.log", new FilenameCreator("a:b.log").GetNextName(directory));

        }

        [Fact]
        public void UserConfigReadsTheLoadedFile()
        {
            string path = Path.Combine(directory, "config.xml");
            File.WriteAllText(path, "<config><fileoptions><defaultfilesavedirectory>C:\\Data\\</defaultfilesavedirectory><autofilesavefilename>auto.xml</autofilesavefilename></fileoptions><application><usermode>expert</usermode></application></config>");

            UserConfig.Instance.Load(path);

            // The trailing backslash of the directory is dropped, missing entries read as null,
            // and QuickTransferMode is true when the file does not set it.
            Assert.Equal("C:\\Data", UserConfig.Instance.DefaultFileSaveDirectory);
            Assert.Null(UserConfig.Instance.DefaultFileOpenDirectory);
            Assert.Equal("auto.xml", UserConfig.Instance.AutoFileSaveFilename);
            Assert.Equal("expert", UserConfig.Instance.UserMode);
            Assert.True(UserConfig.Instance.QuickTransferMode);
        }
    }
}
