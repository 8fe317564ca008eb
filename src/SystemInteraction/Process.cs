namespace Evberen.XO.Utility.SystemInteraction
{
    /// <summary>
    /// Handles Processes
    /// </summary>
    public class Process
    {
        /// <summary>
        /// Checks if another instance of the program is running.
        /// </summary>
        /// <returns>If another process exists it returns that process, otherwise it returns null.</returns>
        public static System.Diagnostics.Process RunningInstance()
        {
            using (System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess())
            {
                System.Diagnostics.Process[] possibleMatchingProcesses;
                try
                {
                    possibleMatchingProcesses = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
                    foreach (System.Diagnostics.Process possibleMatchingProcess in possibleMatchingProcesses)
                    {
                        // Reading MainModule of another process can throw, for example across
                        // bitness or access rights; that process is then skipped and the search
                        // goes on.
                        try
                        {
                            if ((possibleMatchingProcess.Id != currentProcess.Id) &&
                                (possibleMatchingProcess.MainModule.FileName == currentProcess.MainModule.FileName))
                            {
                                return possibleMatchingProcess;
                            }
                        }
                        catch
                        {
                        }
                        // A process that is not returned is released.
                        possibleMatchingProcess.Dispose();
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
