/*
 * Exercises the Windows Forms helpers on a live form: retranslating open forms after the UI
 * culture changes, moving control updates from a worker thread onto the UI thread, a static wait
 * object that a second thread releases, and an application title built from the assembly version
 * and app settings. Tests that change the thread's UI culture or app settings restore them in
 * finally blocks. The culture is per-thread state and the settings are process-wide, so either
 * would otherwise leak into later tests.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Evberen.XO.Utility.MultiLanguage;
using Evberen.XO.Utility.SystemInteraction;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class FormsTests
    {
        [Fact]
        public void OpenFormsTakeTheTextsOfTheCurrentUiCulture()
        {
            // The culture is captured before any change so the finally block can put it back even
            // when an assertion fails.
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            using (TranslatedForm form = new TranslatedForm())
            {
                // Showing the form adds it to the application's open forms, which the static
                // translation call walks.
                form.Show();
                // The button's bounds are recorded so the test can check that translating its text
                // does not move or resize it.
                Rectangle bounds = form.SaveButton.Bounds;
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                    // Translation is driven only by this thread's current UI culture, and the
                    // static call reaches every open form, including its menu entries.
                    ControlTranslator.TranslateAllOpenForms();

                    Assert.Equal("Einstellungen", form.Text);
                    Assert.Equal("Speichern", form.SaveButton.Text);
                    Assert.Equal("Datei", form.FileMenu.Text);
                    Assert.Equal("Öffnen", form.OpenItem.Text);
                    // The text box holds user input, which translation leaves as typed.
                    Assert.Equal("typed", form.NameBox.Text);
                    Assert.Equal(bounds, form.SaveButton.Bounds);

                    Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                    // Under the invariant culture this instance call, created with the argument 1,
                    // brings back the neutral form and menu texts, while the save button keeps its
                    // German text.
                    new ControlTranslator(form, 1).Translate();
                    Assert.Equal("Settings", form.Text);
                    Assert.Equal("File", form.FileMenu.Text);
                    Assert.Equal("Speichern", form.SaveButton.Text);
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = previous;
                }
            }
        }

        [Fact]
        public void ControlsAreUpdatedOnTheirOwnThread()
        {
            using (Form form = new Form())
            {
                Button button = new Button();
                ToolTip toolTip = new ToolTip();
                form.Controls.Add(button);
                form.Show();
                // The UI thread id is taken here so the TextChanged handler can prove the change
                // ran on it and not on the pool thread.
                int uiThread = Thread.CurrentThread.ManagedThreadId;
                int changedOn = 0;
                button.TextChanged += (sender, args) => changedOn = Thread.CurrentThread.ManagedThreadId;

                // Task.Run puts the setters on a thread-pool thread, which does not own the
                // button's handle.
                Task worker = Task.Run(() =>
                {
                    InvokeProvider.SetEnableControl(button, false);
                    InvokeProvider.SetTextControl(button, "from worker");
                    InvokeProvider.SetToolTipControl(button, toolTip, "tip");
                    InvokeProvider.SetVisibleControl(button, false);
                });
                // The test thread is the UI thread, so it must pump messages while waiting;
                // blocking on the task instead would keep any call posted back to this thread from
                // ever being processed.
                while (!worker.IsCompleted)
                {
                    Application.DoEvents();
                }
                // Wait rethrows any exception from the worker, which the IsCompleted loop alone
                // would not surface.
                worker.Wait();

                Assert.False(button.Enabled);
                Assert.Equal("from worker", button.Text);
                Assert.Equal(uiThread, changedOn);
                Assert.Equal("tip", toolTip.GetToolTip(button));
                Assert.False(button.Visible);
            }
        }

        [Fact]
        public void WaitOneReturnsAfterSetFromAnotherThread()
        {
            Task setter = Task.Run(() =>
            {
                // The delay gives the test thread time to enter WaitOne before Set is called, so
                // the wait really blocks.
                Thread.Sleep(200);
                MessageQueuedSingleWaitObject.Set();
            });

            MessageQueuedSingleWaitObject.WaitOne();

            // Bounded waits make a hang fail the test after five seconds instead of stalling the
            // run.
            Assert.True(setter.Wait(5000));
            // Setting before anyone waits checks that the signal is kept, so the later WaitOne on
            // another thread returns instead of blocking.
            MessageQueuedSingleWaitObject.Set();
            Assert.True(Task.Run(() => MessageQueuedSingleWaitObject.WaitOne()).Wait(5000));

        }

        [Fact]
        public void ApplicationTitleTakesVersionDigitsAndPostfixFromTheConfig()
        {
            // The expected title is built from the assembly's own version, so the test does not
            // depend on a fixed version number.
            Version version = typeof(ApplicationExtensions).Assembly.GetName().Version;
            try
            {
                Assert.Equal("Tool V" + version.Major + "." + version.Minor + " ", ApplicationExtensions.GetApplicationTitle("Tool"));
                TestSupport.SetAppSetting("CountTitleVersionDigits", "4");
                TestSupport.SetAppSetting("TitlePostFix", "Beta");
                Assert.Equal("Tool V" + version + " Beta", ApplicationExtensions.GetApplicationTitle("Tool"));
            }
            finally
            {
                // These resets run even when an assertion fails, so the process-wide settings do
                // not reach later tests.
                TestSupport.SetAppSetting("CountTitleVersionDigits", null);
                TestSupport.SetAppSetting("TitlePostFix", null);
            }
        }
    }
}
