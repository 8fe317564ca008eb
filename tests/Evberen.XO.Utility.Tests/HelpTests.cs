/*
 * Drives the F1 help path of a button and the lookup of online help files. It uses a temporary
 * directory as the help folder, a help map written next to the test executable, app settings and
 * registry keys under HKLM. Each test writes the files or keys it needs, triggers the lookup, then
 * removes what it created in a finally block. Dispose clears the static help path and deletes the
 * temporary directory after every test, so no folder carries over from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Help;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class HelpTests : IDisposable
    {
        /// <summary>
        /// Exposes the protected OnHelpRequested so a test can raise the same HelpRequested event
        /// that F1 would, without a key press.
        /// </summary>
        private class HelpButton : Button
        {
            public void PressF1()
            {
                OnHelpRequested(new HelpEventArgs(Point.Empty));
            }
        }

        private readonly string directory = FileHelper.GetTempDirectory();

        public void Dispose()
        {
            HtmlHelp.HelpPath = null;
            FileHelper.DeleteDirectory(directory);
        }

        [Fact]
        public void F1ResolvesTheHelpFileAndTopicFromTheMap()
        {
            // The map is looked up beside the executable and named after it with an _HtmlHelp.xml
            // suffix; for a host foo.exe that is Help\foo_HtmlHelp.xml.
            string mapDirectory = Path.Combine(Application.StartupPath, "Help");
            string map = Path.Combine(mapDirectory, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "_HtmlHelp.xml");
            // Whether the Help folder already existed is recorded, so cleanup deletes it only if
            // this test created it.
            bool createdDirectory = !Directory.Exists(mapDirectory);
            Directory.CreateDirectory(mapDirectory);
            // The map turns on the demo topic mode, maps the topic name Intro to id 42 with a
            // path, and defines a reference named MainPage.
            File.WriteAllText(map,
                "<help><component name='settings'><parameter name='topicmode'>demo</parameter></component>" +
                "<component name='topicids'><parameter name='Intro' path='Start/Intro'>42</parameter></component>" +
                "<component name='references'><parameter name='MainPage'>intro</parameter></component></help>");
            // The help file name is the executable name up to its first dot plus .chm, so a.b.exe
            // gives a.chm.
            string chm = directory + "\\" + Path.GetFileName(Application.ExecutablePath).Split('.')[0] + ".chm";
            File.WriteAllText(chm, "ITSF");
            HtmlHelp.HelpPath = directory;
            HelpButton button = new HelpButton();
            HtmlHelp.AddHelpHandler(button);
            string url = null;
            // The handler records the resolved help file and sets the reference to MainPage, which
            // the map leads to the topic Intro shown in the dialog.
            HelpHandlerExt handler = (sender, e) => { url = e.URL; e.Reference = "MainPage"; };
            HtmlHelp.HelpRequestedExt += handler;
            try
            {
                // AnswerDialogs runs the press and returns every dialog shown, which the asserts
                // read as caption and text joined by a bar.
                List<string> dialogs = TestSupport.AnswerDialogs(button.PressF1);

                Assert.Equal(chm, url);
                Assert.Single(dialogs);
                // In demo mode the resolved topic is displayed in a dialog that lists its path,
                // name and id.
                Assert.StartsWith("Topic Id Demo Mode|", dialogs[0]);
                Assert.Contains("Pfad(-Beschreibung)=Start/Intro", dialogs[0]);
                Assert.Contains("TopicName (Bezeichner)=Intro\r\nTopicId=42", dialogs[0]);
            }
            finally
            {
                HtmlHelp.HelpRequestedExt -= handler;
                File.Delete(map);
                if (createdDirectory)
                {
                    Directory.Delete(mapDirectory);
                }
            }
        }

        [Fact]
        public void F1WithoutHelpFileShowsTheResourceMessageUnlessASubscriberTakesOver()
        {
            HtmlHelp.HelpPath = directory;
            HelpButton button = new HelpButton();
            HtmlHelp.AddHelpHandler(button);

            // The help folder is empty, so no help file is found and the resource text for a
            // missing help file is shown.
            List<string> dialogs = TestSupport.AnswerDialogs(button.PressF1);

            Assert.Equal(new[] { "Help|The help could not be shown. The help file was not found or could not be opened." }, dialogs);
            // Setting Handled in a subscriber suppresses the built-in message, so no dialog
            // appears.
            HelpHandlerExt handler = (sender, e) => e.Handled = true;
            HtmlHelp.HelpRequestedExt += handler;
            try
            {
                Assert.Empty(TestSupport.AnswerDialogs(button.PressF1));
            }
            finally
            {
                HtmlHelp.HelpRequestedExt -= handler;
            }
        }

        [Fact]
        public void OnlineHelpPrefersTheLanguageVariantOfTheConfiguredFile()
        {
            // The configured neutral-language path is used until a file with the two-letter
            // culture before .chm exists; for de-DE that is Main.de.chm.
            string relative = Path.Combine(directory, "Main.chm");
            string german = Path.Combine(directory, "Main.de.chm");
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            TestSupport.SetAppSetting("OnlineHelpNeutralLanguageRelativePath", relative);
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                // The variant does not exist yet, so the neutral path comes back; the next read
                // sees the new file, so the value is not cached between reads.
                Assert.Equal(relative, PacDrive3OnlineHelp.Url);
                File.WriteAllText(german, "");
                Assert.Equal(german, PacDrive3OnlineHelp.Url);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
                TestSupport.SetAppSetting("OnlineHelpNeutralLanguageRelativePath", null);
            }
        }

        [Fact]
        public void OnlineHelpIsFoundThroughTheRegistryInstall()
        {
            string key = @"Software\JaldeMex\PacDrive3 OnlineHelp";
            // The keys are written under HKLM, so the test needs rights to write there, and the
            // whole tree is deleted in the finally block.
            using (Microsoft.Win32.RegistryKey install = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
            using (Microsoft.Win32.RegistryKey version = install.CreateSubKey("V2"))
            {
                // InstallDir is the root folder, and the version subkey maps the entry name Main
                // to a file name.
                install.SetValue("InstallDir", directory);
                version.SetValue("Main", "main.chm");
            }
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            TestSupport.SetAppSetting("OnlineHelpVersion", "V2");
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                // Without EntryCHM there is no entry name to look up, so no URL is returned.
                Assert.Null(PacDrive3OnlineHelp.Url);
                TestSupport.SetAppSetting("EntryCHM", "Main");
                // The path joins the install folder, the version, the two-letter culture and the
                // mapped file name, giving V2\fr\main.chm for fr-FR even though no file exists
                // there.
                Assert.Equal(Path.Combine(directory, "V2", "fr", "main.chm"), PacDrive3OnlineHelp.Url);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
                TestSupport.SetAppSetting("OnlineHelpVersion", null);
                TestSupport.SetAppSetting("EntryCHM", null);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }
    }
}
