namespace Evberen.XO.Utility.ProgressHandling
{
    /// <summary>
    /// calculates with a given progress steps amount the next progressvalue (0-100%),
    /// based on the already raised progress steps. It only works, if the given values are based 
    /// on the overall progress steps amount.
    /// </summary>
    public class ProgressCounter
    {
        /// <param name="countProgressSteps">the amount of progress steps</param>
        public ProgressCounter(int countProgressSteps)
        {
            this.countProgressSteps = countProgressSteps;
        }

        public int CurrentProgressSteps
        {
            get { return currentProgressSteps; }
        }

        /// <summary>Calculates the next progress value in %-scale.
        /// e.g. on the first three calls it will return 33%, 66% 99%
        /// @param countProgressSteps can be 5 or 100 progressSteps
        /// </summary>
        public int GetNextProgressValue()
        {
            // Advances before calculating, so the first call already returns a non-zero share.
            // Example: with 3 steps the calls return 33, 66 and 100.
            currentProgressSteps++;

            // Integer division truncates; a count of 0 throws DivideByZeroException.
            int progressValue = (currentProgressSteps * 100) / countProgressSteps;

            // Calls past the step count stay at 100.
            if (progressValue > 100)
                return 100;
            else
                return progressValue;
        }

        private int countProgressSteps;
        private int currentProgressSteps;
    }
}
