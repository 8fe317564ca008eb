/*
 * Routes unhandled exceptions from the application domain and from Windows Forms UI threads into
 * one handler once CreateUnhandledExceptionHandler has subscribed to both events. If anything is
 * attached to UnhandledExceptionThrown, the exception goes to it and no dialog is shown; otherwise
 * a dialog reports it, and choosing Abort exits the application. The static application name, set
 * through the property or the registration call, titles the message boxes.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Evberen.XO.Utility.ExceptionHandling
{
    public sealed class EvberenExceptionHandler
    {
        /// <summary>
        /// Guards against subscribing to the global events more than once.
        /// </summary>
        static bool unhandledExceptionHandlerCreated;
        static string applicationName = "Anwendungsfehler";

        public static string ApplicationName 
        {
            get { return applicationName;}
            set {applicationName = value;}
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs threadExceptionEventArgs)
        {
            OnException(threadExceptionEventArgs.Exception);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            OnException((Exception)unhandledExceptionEventArgs.ExceptionObject);
        }

        private static void OnException(Exception exception)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // subscriber detaches in between.
            EventHandler handler = UnhandledExceptionThrown;
            if (handler != null)
            {
                ExceptionEventArgs args = new ExceptionEventArgs();
                args.Exception = exception;
                // The sender is the type itself, since there is no instance.
                handler(typeof(EvberenExceptionHandler), args);
                return;
            }
            // Stays Cancel if the dialog code throws, so the Abort check below is then skipped.
            DialogResult result = DialogResult.Cancel;
            try
            {
                // Exact type match: subclasses of these exceptions get the generic dialog without
                // the assembly-load prefix.
                if (exception.GetType() == typeof(System.IO.FileLoadException) ||
                    exception.GetType() == typeof(System.IO.FileNotFoundException) ||
                    exception.GetType() == typeof(System.Security.SecurityException))
                {
                    string msg = EvberenExceptionHandlerResource.CouldntLoadAssemblies +
                                 "\r\n" +
                                 exception.Message;
                    result = ShowThreadExceptionDialog(exception, msg);
                }
                else
                {
                    result = ShowThreadExceptionDialog(exception);
                }
            }
            catch
            {
                // When showing the dialog itself fails, a final box is shown and the finally block
                // exits the application whichever button is pressed, even if that box fails too.
                try
                {
                  MessageBox.Show("Fataler Fehler. Die Anwendung wird beendet!", applicationName,
                            MessageBoxButtons.AbortRetryIgnore,
                            MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                }
            }

            // Retry, Ignore or any other result returns without exiting.
            if (result == DialogResult.Abort)
            {
                Application.Exit();
            }
        }

        public static event EventHandler UnhandledExceptionThrown;

        public static void CreateUnhandledExceptionHandler(string applicationName)
        {
            EvberenExceptionHandler.applicationName = applicationName;

            // The name is updated on every call, but the handlers are attached only on the first,
            // so repeated calls do not produce duplicate dialogs.
            if (unhandledExceptionHandlerCreated) return;

            unhandledExceptionHandlerCreated = true;

            // Add the event handlers for handling unhandled and UI thread exceptions.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Application.ThreadException += OnThreadException;
        }

        public static DialogResult ShowThreadExceptionDialog(Exception exception, string message)
        {
            try
            {
                // Message is null when called from the single-argument overload.
                return new UnhandledExceptionForm(exception) { Message = message }.ShowDialog();
            }
            catch
            {
                // Fallback when the form cannot be created or shown; Abort/Retry/Ignore buttons
                // keep the Abort check in OnException meaningful.
                string errorMsg = "The following error occured in '"+applicationName+"':\n" +
                                  exception.Message + "\n\nStack Trace:\n" + exception.StackTrace;
                return MessageBox.Show(errorMsg, applicationName, MessageBoxButtons.AbortRetryIgnore,
                                MessageBoxIcon.Stop);
            }
        }

        public static DialogResult ShowThreadExceptionDialog(Exception exception)
        {
            return ShowThreadExceptionDialog(exception, null);
        }

        /// <summary>
        /// Bypasses the form entirely and lets the caller choose the buttons.
        /// </summary>
        public static DialogResult ShowThreadExceptionDialog(Exception exception, MessageBoxButtons messageBoxButtons)
        {
            string errorMsg = "Es ist folgender Fehler aufgetreten:\n" +
                              exception.Message + "\n\nStack Trace:\n" + exception.StackTrace;
            return MessageBox.Show(errorMsg, applicationName, messageBoxButtons, MessageBoxIcon.Stop);
        }
    }
}
