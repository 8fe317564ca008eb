/*
 * Drives the global exception handler by raising Application.OnThreadException and answering the
 * dialogs through TestSupport.AnswerDialogs, whose returned strings pair each dialog's title with
 * its message. A subscriber to UnhandledExceptionThrown takes the exception and no dialog appears;
 * without one, the pressed button decides whether the application carries on or ends.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Evberen.XO.Utility.ExceptionHandling;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class ExceptionHandlingTests
    {
        [Fact]
        public void UnhandledExceptionsGoToTheSubscriberOrTheDialog()
        {
            EvberenExceptionHandler.CreateUnhandledExceptionHandler("Test tool");
            Exception received = null;
            EventHandler subscriber = (sender, args) => received = ((ExceptionEventArgs)args).Exception;
            InvalidOperationException thrown = new InvalidOperationException("handled by subscriber");

            // Removed in finally, since the event is static and would otherwise catch the later
            // exceptions.
            EvberenExceptionHandler.UnhandledExceptionThrown += subscriber;
            try
            {
                Assert.Empty(TestSupport.AnswerDialogs(() => Application.OnThreadException(thrown)));
            }
            finally
            {
                EvberenExceptionHandler.UnhandledExceptionThrown -= subscriber;
            }
            Assert.Same(thrown, received);

            using (Form open = new Form())
            {
                open.Show();
                // Retry leaves the application and its open form running.
                Assert.Equal(new[] { "Test tool|goes on" }, TestSupport.AnswerDialogs(() => Application.OnThreadException(new Exception("goes on")), "&Retry"));
                Assert.False(open.IsDisposed);

                // A FileNotFoundException gets a reinstall notice before its own message, and
                // Abort ends the application, which disposes the open form.
                Assert.Equal(new[] { "Test tool|Some components of the application could not be loaded. Please reinstall the application.\r\nmissing" },
                    TestSupport.AnswerDialogs(() => Application.OnThreadException(new FileNotFoundException("missing")), "&Abort"));
                Assert.True(open.IsDisposed);
                // Takes the quit message that Application.Exit posted.
                Application.DoEvents();
            }
        }

        [Fact]
        public void DialogShowsTheMessageOrTheExceptionAndReturnsThePressedButton()
        {
            EvberenExceptionHandler.ApplicationName = "Test tool";
            DialogResult result = DialogResult.None;

            // A given message replaces the exception's own text, and the call returns the pressed
            // button's DialogResult.
            Assert.Equal(new[] { "Test tool|own message" }, TestSupport.AnswerDialogs(
                () => result = EvberenExceptionHandler.ShowThreadExceptionDialog(new Exception("exception message"), "own message"), "&Ignore"));
            Assert.Equal(DialogResult.Ignore, result);
            Assert.Equal(new[] { "Test tool|exception message" }, TestSupport.AnswerDialogs(
                () => result = EvberenExceptionHandler.ShowThreadExceptionDialog(new Exception("exception message")), "&Retry"));
            Assert.Equal(DialogResult.Retry, result);
        }
    }
}
