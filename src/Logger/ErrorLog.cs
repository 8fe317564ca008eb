/*
 * Records errors and notes to the debug output, the Windows Application event log or a text log
 * file, without ever throwing to the caller. Every WriteError overload ends in the three-argument
 * form. That form first echoes to the debug console and then stops unless LoggingEnabled holds,
 * either through the flag or the ErrorLoggingEnabled app setting. After that it writes either one
 * event log entry or one multi-line block to the log file. The file is LogFilePath when set,
 * otherwise a file named after the entry assembly beside the executable. The default file is
 * emptied once per process when ResetLogFileOnStart is true, and file writes are serialized
 * through a shared lock.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;


namespace Evberen.XO.Utility.Logger
{
    public sealed class ErrorLog
    {
        /// <summary>
        /// Holds the full log file name, which is opened and created as a file, not as a folder;
        /// empty selects the default file beside the executable.
        /// </summary>
        private static string strLogFilePath = "";
        /// <summary>
        /// Shared by every caller so that whole entries from different threads are appended one
        /// after another rather than interleaved.
        /// </summary>
        private static readonly object logFileLock = new object();
        /// <summary>
        /// Stays null until it is set or until the first event log write, which then fills in a
        /// fixed source name.
        /// </summary>
        private static string eventLogName = null;
        /// <summary>
        /// Affects only the default log file and is read together with
        /// getDefaultLogFilePathFirstTime.
        /// </summary>
        private static bool resetLogFileOnStart = true;
        private static bool writeToDebugConsole = true;
        /// <summary>
        /// Cleared only when a reset actually runs. If resetting is off at the first default-path
        /// lookup and is turned on later, the next lookup still deletes the file.
        /// </summary>
        private static bool getDefaultLogFilePathFirstTime = true;

        /// <summary>
        /// True forces logging on. False does not force logging off; it defers to the configuration
        /// file.
        /// </summary>
        private static bool loggingEnabled = false;

        /// <summary>
        /// Logger.EventLogName, is required to use function 'WriteError(bool writeToEventLog, Exception objException, string infoText)'
        /// </summary>
        public static string EventLogName
        {
            get
            {
                return eventLogName;
            }

            set
            {
                eventLogName = value;
            }
        }

        public static bool WriteToDebugConsole
        {
            get
            {
                return writeToDebugConsole;
            }

            set
            {
                writeToDebugConsole = value;
            }
        }

        public static bool ResetLogFileOnStart
        {
            get
            {
                return resetLogFileOnStart;
            }

            set
            {
                resetLogFileOnStart = value;
            }
        }

        /// <summary>
        /// Folder where the Log File Path will be stored.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                return strLogFilePath;
            }

            set
            {
                strLogFilePath = value;
            }
        }

        /// <summary>
        /// Checks to see if logging is enabled, this is done through the App.Config file and parameter:
        /// <add key="ErrorLoggingEnabled" value="1" />
        /// <remarks>
        /// the value can be 1/0 or true/false
        /// </remarks>
        /// </summary>      
        public static bool LoggingEnabled
        {
            // When the flag is false the configuration is scanned again on every read, so setting
            // this to false cannot switch off logging that the app settings enable.
            get { return ErrorLog.loggingEnabled || CheckLoggingEnabled(); }
            set { ErrorLog.loggingEnabled = value; }
        }

        /// <summary>
        /// All members are static, so the class is never instantiated.
        /// </summary>
        private ErrorLog()
        {

        }

        /// <summary>
        /// Create a new log record in the Application EventLog
        /// </summary>
        /// <param name="objException">Exception class</param>
        /// <returns>true if successful otherwise false</returns>
        public static bool WriteError(Exception objException)
        {
            // Goes to the log file rather than the event log, with an empty note supplied by the
            // two-argument overload.
            return ErrorLog.WriteError(false, objException);
        }

        public static bool WriteError(string infoText)
        {
            // No exception is passed, so the file entry carries only the date, the computer name
            // and the note.
            return ErrorLog.WriteError(false, null, infoText);
        }
        

        /// <summary>
        /// Create a new log record in the Application EventLog
        /// </summary>
        /// <param name="objException">Exception class</param>
        /// <param name="infoText">Additional information text of the exception</param>
        /// <returns>true if successful otherwise false</returns>
        public static bool WriteError(Exception objException, string infoText)
        {
            return ErrorLog.WriteError(false, objException, infoText);
        }

        /// <summary>
        /// Creates a new entry in Application EventLog, or the error logfile
        /// </summary>
        /// <param name="writeToEventLog">if true - writes to EventLog, otherwise writes to logfile</param>
        /// <param name="objException">Exception class</param>
        /// <returns>true if successful otherwise false</returns>
        public static bool WriteError(bool writeToEventLog, Exception objException)
        {
            // The empty string keeps the Trim in the full overload from failing on a missing note.
            return ErrorLog.WriteError(writeToEventLog, objException, "");
        }

        /// <summary>
        /// Creates a new entry in Application EventLog, or the error logfile
        /// </summary>
        /// <param name="writeToEventLog">if true - writes to EventLog, otherwise writes to logfile</param>
        /// <param name="objException">Exception class</param>
        /// <param name="infoText">Additional information text of the exception</param>
        /// <returns>true if successful otherwise false</returns>
        public static bool WriteError(bool writeToEventLog, Exception objException, string infoText)
        {
            try
            {
                // A null infoText throws here, and the catch turns that into a false return before
                // anything is written.
                string spool = infoText.Trim();

                if (spool.Length > 0)
                {
                    // For example, "  Save failed " with an exception message "Disk full" gives
                    // "Save failed\nDisk full". The spool text is used only for the event log
                    // entry.
                    spool += "\n";
                }

                if (objException != null)
                {
                    spool += objException.Message;
                }

                // The debug echo runs before the enabled check, so it appears even when logging is
                // disabled.
                ErrorLog.WriteDebug(objException, infoText);

                if (!LoggingEnabled)
                {
                    // Disabled logging counts as success, so callers cannot tell a skipped write
                    // from a completed one.
                    return true;
                }

                if (writeToEventLog)
                {
                    //try to write in event log
                    if (eventLogName == null)
                    {
                        eventLogName = "ErrorSample";
                    }

                    // Any exception from checking or creating the source, or from writing the
                    // entry, ends in the catch below and returns false.
                    if (!EventLog.SourceExists(eventLogName))
                    {
                        EventLog.CreateEventSource(eventLogName, "Application");
                    }

                    using (EventLog log = new EventLog())
                    {
                        log.Source = eventLogName;
                        log.WriteEntry(spool, EventLogEntryType.Error);
                    }
                }
                else
                {    //write in logfile

                    //try to write in the logfile
                    if (!ErrorLog.WriteErrorToLogfile(objException, infoText))
                    {
                        // The file path receives the raw infoText and the full exception chain
                        // rather than the shortened spool text.
                        return false;
                    }
                }

                return true;


            }
            catch (Exception)
            {
                // Every failure inside the logger is swallowed so that logging can never raise a
                // second error.
                return false;
            }
        }

        /// <summary>
        /// Check if exception logging is enabled within the configuration file
        /// This function looks for key errorloggingenabled with the values true or 1
        /// </summary>
        /// <returns></returns>
        private static bool CheckLoggingEnabled()
        {
            // The keys are compared ignoring case and the first match wins, so
            // "ErrorLoggingEnabled" and "errorloggingenabled" are treated the same.
            try
            {
                string enabled = null;

                //Lookup config file
                foreach (string key in ConfigurationManager.AppSettings.Keys)
                {
                    if ("errorloggingenabled".Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        enabled = ConfigurationManager.AppSettings[key];
                        break;
                    }
                }

                // Only "true" or "1", in any letter case, enables logging. Values such as "yes" or
                // "0", or a missing key, leave it disabled.
                if (enabled != null && (enabled.Equals("true", StringComparison.OrdinalIgnoreCase) || enabled.Equals("1", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // An unreadable configuration is treated as logging disabled.
                return false;
            }

        }


        /// <summary>
        /// Writes an error text to the default path and filename, or to a user defined one
        /// </summary>
        /// <param name="objException">Exception class</param>
        /// <param name="infoText">Additional information text of the exception</param>
        /// <returns>true if successful otherwise false</returns>
        private static bool WriteErrorToLogfile(Exception objException, string infoText)
        {
            // Resolves the target file and makes sure it exists, then appends one entry while
            // holding logFileLock.
            string strPathName = string.Empty;

            if (strLogFilePath.Length == 0)
            {
                // This can return an empty string when the default file cannot be prepared.
                // Opening the writer on it then fails inside WriteErrorLog, and the result is
                // false.
                strPathName = GetDefaultLogFilePath();
            }
            else
            {
                // A user-chosen file is created ahead of time, along with its folder, but it is
                // never reset on start.
                if (!File.Exists(strLogFilePath))
                {
                    bool fcheck = CheckDirectory(strLogFilePath);

                    if (!fcheck)
                        return false;

                    // Opening and closing the stream only creates an empty file; the entry itself
                    // is appended later by WriteErrorLog.
                    FileStream fs = new FileStream(strLogFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                    
                    fs.Close();
                }

                strPathName = strLogFilePath;
            }

            bool blnLogOk = true;

            // Each call has its own writer; concurrent calls take turns at the file.
            lock (logFileLock)
            {
                if (!WriteErrorLog(strPathName, objException, infoText))
                {
                    blnLogOk = false;
                }
            }

            return blnLogOk;
        }

        /// <summary>
        /// Write the error log to file
        /// </summary>
        /// <param name="strPathName">Full path name</param>
        /// <param name="objException">Exception</param>
        /// <param name="infoText">Additional information text of the exception</param>
        /// <returns></returns>
        private static bool WriteErrorLog(string strPathName, Exception objException, string infoText)
        {
            // Appends one entry block: date and time, source and method, computer name, note, the
            // exception chain and the innermost stack trace, then a dashed separator.
            bool functionReturnValue = false;
            StreamWriter sw = null;
            try
            {
                // Opens in append mode, which creates the file if it is missing, so earlier
                // entries are kept.
                sw = new StreamWriter(strPathName, true);
                // Date and time come from two separate reads of Now and are formatted with the
                // current culture.
                sw.WriteLine("Date / Time: " + System.DateTime.Now.ToShortDateString() + " / " + System.DateTime.Now.ToLongTimeString());

                if (objException != null)
                {
                    sw.WriteLine("Source     : " + objException.Source);
                    // An exception that was never thrown has no target site.
                    sw.WriteLine("Method     : " + (objException.TargetSite == null ? "" : objException.TargetSite.Name));
                }

                sw.WriteLine("Computer   : " + Dns.GetHostName());
                
                if (infoText.Length > 0)
                {
                    sw.WriteLine("Note       : " + infoText);
                }

                if (objException != null)
                {
                    // finalException walks down to the innermost exception. For an outer A
                    // wrapping B wrapping C, the lines are "Error: [A]…", "Inner exceptions: [B]…"
                    // and "[C]…", and only C's stack trace is printed.
                    Exception finalException = objException;
                    sw.WriteLine("Error      : [" + objException.GetType().ToString() + "]" + objException.Message.Trim());

                    Exception innerException = objException.InnerException;
                    if (innerException != null)
                    {
                        finalException = innerException;

                        sw.WriteLine("Inner exceptions: [" + innerException.GetType().ToString() + "]" + innerException.Message);
                        innerException = innerException.InnerException;

                        while (innerException != null)
                        {
                            finalException = innerException;

                            sw.WriteLine("[" + innerException.GetType().ToString() + "]" + innerException.Message);
                            innerException = innerException.InnerException;
                        }
                    }
                    
                    if (finalException.StackTrace != null)
                    {
                        // Only the innermost trace is written; the stack traces of the outer
                        // exceptions do not appear in the file.
                        sw.WriteLine("Stack Trace: " + finalException.StackTrace.Trim());
                    }
                }

                sw.WriteLine("--------------------------------------------------------------------------------");
                functionReturnValue = true;
            }
            catch (Exception)
            {
                // If a write fails, the lines already written still reach the file through the
                // finally block, and the entry has no separator.
                functionReturnValue = false;
            }
            finally
            {
                if (sw != null)
                {
                    // Flushing before closing makes sure buffered lines are on disk even when an
                    // exception cut the entry short.
                    sw.Flush();
                    sw.Close();
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Write the exception log to the debug console
        /// </summary>
        /// <param name="objException"></param>
        /// <param name="infoText"></param>
        public static void WriteDebug(Exception objException, string infoText)
        {
            // WriteError calls this before its enabled check, so this flag alone controls the
            // debug echo.
            if (!WriteToDebugConsole)
            {
                return;
            }

            string spool = infoText;

            if (objException != null)
            {
                // The message and the stack trace each start on a new line after the note.
                // Debug.WriteLine produces output only in builds where DEBUG is defined.
                spool += "\n" + objException.Message + "\n" + objException.StackTrace;
            }

            Debug.WriteLine(spool);
        }

        /// <summary>
        /// Get the default path and filename. Same directory as the EXE
        /// (<span class="code_comment_text">ApplicationStartupPath</span>\ApplicationName.log)
        /// </summary>
        /// <returns>Default path and file name</returns>
        private static string GetDefaultLogFilePath()
        {
            try
            {
                // Builds the startup folder plus the entry assembly's simple name plus ".log", for
                // example MyApp.log inside the executable's folder.
                string m_exePath = Application.StartupPath + "\\";
                string m_fileName = m_exePath + ApplicationName + ".log";

                // The first lookup with resetting on deletes the previous run's file, so each
                // process starts with an empty default log.
                if (getDefaultLogFilePathFirstTime && resetLogFileOnStart)
                {
                    if (File.Exists(m_fileName))
                    {
                        File.Delete(m_fileName);
                    }
                    getDefaultLogFilePathFirstTime = false;
                }

                if (File.Exists(m_fileName))
                {
                    return m_fileName;
                }

                // The startup folder normally exists already, so this mostly guards against an
                // unusual path.
                bool fcheck = CheckDirectory(m_fileName);

                if (!fcheck)
                    return string.Empty;
                
                System.IO.FileStream fs = new FileStream(m_fileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                fs.Close();

                return m_fileName;
            }
            catch (Exception)
            {
                // Any failure, including a missing entry assembly, yields an empty path, which
                // makes the later write return false.
                return "";
            }
        }
        /// <summary>
        /// Retrieve the Assembly name from the entry assembly
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                // FullName reads "Name, Version=…, Culture=…, PublicKeyToken=…"; the text before
                // the first comma is the simple assembly name.
                return Assembly.GetEntryAssembly().FullName.Split(',')[0];
            }
        }

        /// <summary>
        /// Makes sure the folder part of a file path exists, creating it when needed, and reports
        /// failure as false rather than throwing.
        /// </summary>
        private static bool CheckDirectory(string strLogPath)
        {
            try
            {
                // Both separators are accepted, so "logs/app.log" and "logs\app.log" both give the
                // folder "logs".
                int lastBackSlash = strLogPath.Trim().LastIndexOfAny(new char[] { '\\', '/' });
                // A bare file name lies in the current directory, which exists.
                if (lastBackSlash < 0)
                {
                    return true;
                }
                string strDirectory = strLogPath.Trim().Substring(0, lastBackSlash);

                //Create the directory if it does not exist yet.
                if (!Directory.Exists(strDirectory))
                {
                    // CreateDirectory also creates any missing parent folders along the way.
                    Directory.CreateDirectory(strDirectory);
                }
                return true;

            }
            catch (Exception)
            {
                // A path that cannot be parsed or created makes the caller skip the write and
                // return false.
                return false;
            }

        }
    }
}
