/*
 * Tests the static error logger's three outputs: the log file, the event log and the debug trace
 * listeners. Its switches are static, and logging can also be turned on by an app setting. Dispose
 * therefore resets them after every test, and each test sets only what it needs. Thrown supplies
 * an exception with a real stack trace and an inner cause for the entries to report.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Logger;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class LoggerTests : IDisposable
    {
        private readonly string directory = FileHelper.GetTempDirectory();

        public void Dispose()
        {
            ErrorLog.LoggingEnabled = false;
            ErrorLog.LogFilePath = "";
            TestSupport.SetAppSetting("ErrorLoggingEnabled", null);
            FileHelper.DeleteDirectory(directory);
        }

        /// <summary>
        /// Throwing and catching gives the exception a stack trace naming this method, which the
        /// file log shows, and keeps the argument exception as its inner cause.
        /// </summary>
        private static Exception Thrown()
        {
            try
            {
                try
                {
                    throw new ArgumentException("inner cause");
                }
                catch (Exception inner)
                {
                    throw new InvalidOperationException("outer failure", inner);
                }
            }
            catch (Exception exception)
            {
                return exception;
            }
        }

        [Fact]
        public void ErrorsAreLoggedToTheFileOnlyWhenEnabled()
        {
            // The logs folder does not exist yet, so a write that reaches the file must also
            // create its directory.
            string log = directory + @"\logs\tool.log";
            ErrorLog.LogFilePath = log;

            // With logging off WriteError still returns true but writes nothing.
            Assert.True(ErrorLog.WriteError(Thrown(), "disabled"));
            Assert.False(File.Exists(log));

            // The app setting turns logging on as the property does; once the setting is removed,
            // the property enables the third write.
            TestSupport.SetAppSetting("ErrorLoggingEnabled", "1");
            Assert.True(ErrorLog.WriteError(Thrown(), "while saving"));
            TestSupport.SetAppSetting("ErrorLoggingEnabled", null);
            ErrorLog.LoggingEnabled = true;
            Assert.True(ErrorLog.WriteError("plain note"));

            // Both entries are appended to one file, each closed by a dashed separator line.
            string[] lines = File.ReadAllLines(log);
            Assert.StartsWith("Date / Time: ", lines[0]);
            Assert.Contains("Method     : Thrown", lines);
            Assert.Contains("Note       : while saving", lines);
            Assert.Contains("Error      : [System.InvalidOperationException]outer failure", lines);
            Assert.Contains("Inner exceptions: [System.ArgumentException]inner cause", lines);
            Assert.Single(lines, line => line.StartsWith("Stack Trace: ") && line.Contains("Thrown"));
            Assert.Contains("Note       : plain note", lines);
            Assert.Equal(2, lines.Count(line => line.StartsWith("-----")));
        }

        [Fact]
        public void UnthrownExceptionsAreLoggedUnderAPlainPath()
        {
            string log = Path.Combine(directory, "plain", "tool.log");
            ErrorLog.LogFilePath = log;
            ErrorLog.LoggingEnabled = true;

            // An exception that was never thrown has no stack trace, yet it is still written with
            // its type and message.
            Assert.True(ErrorLog.WriteError(new InvalidOperationException("never thrown"), "unthrown"));
            Assert.Contains("Error      : [System.InvalidOperationException]never thrown", File.ReadAllLines(log));

        }

        [Fact]
        public void ErrorsGoToTheEventLog()

        {
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // With local: and a folder, Mono keeps the event log as files there, so entries can be
            // read back without a system log; the old value is restored afterwards.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + directory);
            try
            {
                ErrorLog.LoggingEnabled = true;
                ErrorLog.EventLogName = "EvberenTests";

                Assert.True(ErrorLog.WriteError(true, Thrown(), "event note"));

                // Single fails unless exactly one entry reached the Application log.
                EventLogEntry entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Single();
                Assert.Equal("EvberenTests", entry.Source);
                Assert.Equal(EventLogEntryType.Error, entry.EntryType);
                // The message is the note, a newline, then the outer exception's message.
                Assert.Equal("event note\nouter failure", entry.Message);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
            }
        }

        [Fact]
        public void ErrorsAreWrittenToTheDebugConsole()
        {
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            // A listener on a StringWriter captures what the logger sends to the debug output.
            Debug.Listeners.Add(listener);
            try
            {
                // Debug output is on at first, so this entry is captured; after the switch is
                // turned off the next one is not.
                ErrorLog.WriteError(Thrown(), "debug note");
                ErrorLog.WriteToDebugConsole = false;
                ErrorLog.WriteError(Thrown(), "hidden note");
            }
            finally
            {
                // The switch and listener are restored so other tests keep the default debug
                // output.
                ErrorLog.WriteToDebugConsole = true;
                Debug.Listeners.Remove(listener);
            }

            Assert.StartsWith("debug note\nouter failure\n", output.ToString());
            Assert.DoesNotContain("hidden note", output.ToString());
        }
    }
}
