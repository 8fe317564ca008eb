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
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] possibleMatchingProcesses;
            try
            {
                possibleMatchingProcesses = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (System.Diagnostics.Process possibleMatchingProcess in possibleMatchingProcesses)
                {
                    // Reading MainModule of another process can throw, for example across bitness
                    // or access rights; the catch below then returns null for the whole search,
                    // not only for that process.
                    if ((possibleMatchingProcess.Id != currentProcess.Id) &&
                        (possibleMatchingProcess.MainModule.FileName == currentProcess.MainModule.FileName))
                    {
                        return possibleMatchingProcess;
                    }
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
