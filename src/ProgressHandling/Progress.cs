/*
 * Tracks a position inside a range and estimates speed and remaining time from wall-clock
 * milliseconds since a start time. The position is stored as an offset from minProgress: StepIt
 * adds the step size times a count, and SetCurrentPosition converts an absolute position to an
 * offset. Rate divides that offset by the number of elapsed time periods. The Left* members
 * estimate total time as range divided by rate, then subtract elapsed time. Elapsed and Left
 * values cascade from seconds to minutes, hours and days by integer division, each rereading the
 * clock. All time comes from DateTime.Now, so a change of the system clock shifts every time
 * value.
 */
namespace Evberen.XO.Utility.ProgressHandling
{
    //-------------------------------------------------
    // Progress
    // 
    //-------------------------------------------------
    public class Progress
    {
        //-------------------------------------------------
        public Progress()
        {
            // The default range is 0 to 100, with a step size of 1.
            minProgress = 0;
            maxProgress = 100;

            currentPosition = 0;

            stepNumber = 1;

            // Construction starts the clock; every elapsed, rate and left-time value is measured
            // from startTime.
            startTime = GetTickCount();
        }

        //-------------------------------------------------
        public Progress(long minProgress, long maxProgress)
        {
            // Unlike SetRange, this constructor stores the pair without checking that maxProgress
            // is above minProgress.
            this.minProgress = minProgress;
            this.maxProgress = maxProgress;

            currentPosition = 0;

            stepNumber = 1;

            startTime = GetTickCount();
        }


        //-------------------------------------------------
        public long MaxRange
        {
            get
            {
                return maxProgress;
            }
        }

        //-------------------------------------------------
        public long MinRange
        {
            get
            {
                return minProgress;
            }
        }

        //-------------------------------------------------
        public bool SetStep(long step)
        {
            // A step size below 1 is rejected with false, and the previous step size stays.
            if (step < 1)
                return false;

            stepNumber = step;

            return true;
        }

        //-------------------------------------------------
        public bool SetStep()
        {
            return SetStep(1);
        }

        //-------------------------------------------------
        public bool StepIt(long steps)
        {
            if (steps < 1)
                return false;

            // For example, with a step size of 5, StepIt(3) adds 15. Nothing caps the sum at the
            // range size, so PercentElapsed can pass 100.
            currentPosition = currentPosition + (stepNumber * steps);

            return true;
        }

        //-------------------------------------------------
        public bool StepIt()
        {
            return StepIt(1);
        }

        //-------------------------------------------------
        /// <summary>Formats elapsed time as "hh:mm:ss"</summary>
        public string FormatElapsedTime()
        {
            // If no whole second has passed, the method returns the zero time directly.
            if (ElapsedSeconds == 0)
                return "00:00:00";

            // Hours are the total hours and are not wrapped at 24; minutes and seconds are taken
            // modulo 60. For example, 3725 seconds formats as 01:02:05.
            return string.Format( "{0:00}:{1:00}:{2:00}",
                this.ElapsedHours,
                this.ElapsedMinutes % 60,
                this.ElapsedSeconds % 60 );
        }

        //-------------------------------------------------
        /// <summary>Formats left time as "hh:mm:ss"</summary>
        public string FormatLeftTime()
        {
            if (LeftSeconds == 0)
                return "00:00:00";

            // Uses the same layout for the estimated remaining time, so 3725 seconds left also
            // gives 01:02:05.
            return string.Format( "{0:00}:{1:00}:{2:00}",
                this.LeftHours,
                this.LeftMinutes % 60,
                this.LeftSeconds % 60 );
        }

        //-------------------------------------------------
        public void SetRange(long minProgress, long maxProgress)
        {
            // wrong values
            if (maxProgress <= minProgress)
                return;

            // Reaching this line means the range was accepted. Everything is then reset: the clock
            // restarts, the position returns to 0 and the step size to 1.
            startTime = GetTickCount();

            this.maxProgress = maxProgress;
            this.minProgress = minProgress;

            currentPosition = 0;

            stepNumber = 1;
        }

        //-------------------------------------------------
        public long RatePerSecond
        {
            get
            {
                return Rate();
            }
        }

        //-------------------------------------------------
        public long RatePerMinute
        {
            get
            {
                // Counts progress per 60000 ms period, so the value stays 0 until a full minute
                // has passed.
                return Rate(60000);
            }
        }

        //-------------------------------------------------
        public long RatePerHour
        {
            get
            {
                // Uses 3,600,000 ms periods, so the value stays 0 during the first hour.
                return Rate(1000 * 60 * 60);
            }
        }

        //-------------------------------------------------
        public bool IsTimeElapsed
        {
            get
            {
                // Becomes true once the clock has moved at least one millisecond past startTime.
                return (GetTickCount() - startTime) != 0;
            }
        }

        //-------------------------------------------------
        public long ElapsedMinutes
        {
            get
            {
                if (ElapsedSeconds == 0)
                    return 0;
                // Integer division truncates, so 119 seconds gives 1 minute.
                return ElapsedSeconds / 60;
            }
        }

        //-------------------------------------------------
        public long ElapsedHours
        {
            get
            {
                // Hours come from whole minutes, so 7199 seconds gives 119 minutes, which gives 1
                // hour.
                if (ElapsedMinutes == 0)
                    return 0;
                return ElapsedMinutes / 60;
            }
        }

        //-------------------------------------------------
        public long ElapsedDays
        {
            get
            {
                 if (ElapsedHours == 0)
                     return 0;
                 return ElapsedHours / 24;
            }
        }

        //-------------------------------------------------
        public long ElapsedMilliseconds
        {
            get	
            {
                // Measured in wall-clock milliseconds and read fresh on every access.
                return GetTickCount() - startTime;
            }
        }

        //-------------------------------------------------

        public long LeftPosition
        {
            get
            {
                // Range size minus the stored offset. For example, with min 10 and max 110,
                // setting position 40 stores offset 30, which leaves 70.
                return (maxProgress - minProgress) - currentPosition;
            }
        }

        //-------------------------------------------------
        public int PercentElapsed
        {
            get	
            {
                // Only the range size matters here, because currentPosition is already an offset
                // from minProgress.
                long workingRange = maxProgress - minProgress;

                // A zero range can only come from the constructor, since SetRange rejects it; this
                // check avoids dividing by zero.
                if (workingRange == 0)
                    return 0;

                // The multiplication comes first so the integer division keeps precision. For
                // example, offset 50 in a range of 200 gives 25.
                return (int)(100 * currentPosition / workingRange);
            }
        }

        //-------------------------------------------------
        public int PercentLeft
        {
            get	
            {
                // Complement of PercentElapsed; 25 elapsed gives 75 left.
                return 100 - PercentElapsed;
            }
        }


        //-------------------------------------------------
        public long ElapsedSeconds
        {
            get	
            {
                nowTime = GetTickCount();

                if (IsTimeElapsed == false)
                    return 0;

                // Whole seconds since start, truncated, so 1999 ms gives 1.
                return (nowTime - startTime) / 1000;
            }
        }

        //-------------------------------------------------
        public long LeftSeconds
        {
            get	
            {

                // Returns 0 until a full second has passed and while the per-second rate is still
                // 0.
                if (!IsValid)
                    return 0;

                if (Rate() == 0)
                    return 0;

                // Estimates the total duration from the whole range, then subtracts elapsed time.
                // For example, range 1000, 10 s elapsed and offset 200 give a rate of 20, so 1000
                // / 20 = 50 s total and 40 s left.
                return ((maxProgress - minProgress) / Rate()) - ElapsedSeconds;
            }
        }

        //-------------------------------------------------
        public long LeftMinutes
        {
            get	
            {
                if (!IsValid)
                    return 0;

                // Each Left* value rereads LeftSeconds, and with it the clock, so nested values
                // come from separate readings.
                if( LeftSeconds == 0 )
                    return 0;

                return LeftSeconds / 60;
            }
        }

        //-------------------------------------------------
        public long LeftHours
        {
            get	
            {
                if (!IsValid)
                    return 0;

                if( LeftMinutes == 0 )
                    return 0;

                return LeftMinutes / 60;
            }
        }

        //-------------------------------------------------
        public long LeftDays
        {
            get	
            {
                if (!IsValid)
                    return 0;

                if( LeftHours == 0 )
                    return 0;

                return LeftHours / 24;
            }
        }

        //-------------------------------------------------
        public bool IsValid
        {
            get
            {
                nowTime = GetTickCount();
                // True only once at least 1000 ms have passed. The first clause is implied by the
                // second; for example, 999 ms gives 0 whole seconds and so false.
                return ( (nowTime - startTime) > 0 && ((nowTime - startTime) / 1000  > 0)); 
            }
        }

        //-------------------------------------------------
        /// <summary>Gets or Sets the current progress level</summary>
        public long CurrentPosition
        {
            // Reading returns the offset from minProgress, while writing takes an absolute
            // position. For example, with min 10, setting 40 reads back as 30.
            get { return this.GetCurrentPosition(); }
            set { this.SetCurrentPosition(value); }
        }


        //-------------------------------------------------
        public long Rate(long milliseconds)
        {
            nowTime = GetTickCount();

            // Example: 5000 ms elapsed with milliseconds=1000 gives 5 periods; a position of 250
            // gives a rate of 50 per second. Partial periods count, so 5999 ms gives 5.999.
            long elapsed = ElapsedMilliseconds;
            // Less than one full period elapsed returns 0, which also keeps periods from being
            // zero.
            if (elapsed < milliseconds)
                return 0;

            double periods = (double)elapsed / milliseconds;

            // The cast truncates toward zero.
            return (long)(currentPosition / periods);
        }


        //-------------------------------------------------
        public long Rate()
        {
            // Rate per one-second period.
            return Rate(1000);
        }

        //-------------------------------------------------
        public bool IncreaseMaxPosition(long number)
        {
            if (number < 0)
                return false;

            // There is no upper bound; the stored offset is unchanged, so only the range and the
            // left and percent values change.
            maxProgress = maxProgress + number;

            return true;
        }

        //-------------------------------------------------
        public bool DecreaseMaxPosition(long number)
        {
            if (number < 0)
                return false;

            // Keeps maxProgress above minProgress. For example, min 0 and max 100 reject a
            // decrease of 100.
            if ((maxProgress - number) <= minProgress)
                return false;

            maxProgress = maxProgress - number;

            return true;
        }

        //-------------------------------------------------
        public bool IncreaseMinPosition(long number)
        {
            if (number < 0)
                return false;

            // Keeps minProgress below maxProgress. Because the offset is unchanged, raising min
            // also raises the absolute position by the same amount.
            if ((minProgress + number) >= maxProgress)
                return false;

            minProgress = minProgress + number;

            return true;
        }

        //-------------------------------------------------
        public bool DecreaseMinPosition(long number)
        {
            if (number < 0)
                return false;

            // There is no lower bound; the offset is unchanged, so the absolute position drops
            // with min.
            minProgress = minProgress - number;

            return true;
        }

        //-------------------------------------------------
        public bool SetCurrentPosition(long position)
        {

            // Accepts positions in [minProgress, maxProgress] inclusive and keeps them, like the
            // other members, as an offset from minProgress.
            if ( position < minProgress || position > maxProgress)
                return false;

            // Stored as an offset, so min 10 and position 40 keep 30.
            currentPosition = position - minProgress;

            return true;
        }

        //-------------------------------------------------
        // private member functions
        //-------------------------------------------------
        private long GetTickCount()
        {
            // Milliseconds from local-time ticks; only differences between two readings are used.
            return (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond);
        }

        //-------------------------------------------------
        private long GetCurrentPosition()
        {
            return currentPosition;
        }

        //-------------------------------------------------
        // private  members
        //-------------------------------------------------
        private long startTime;
        /// <summary>
        /// Overwritten by each time reader just before it is used; it carries no meaning between
        /// calls.
        /// </summary>
        private long nowTime;

        private long minProgress;
        private long maxProgress;

        private long currentPosition;

        /// <summary>
        /// Multiplier applied per StepIt count; it is at least 1 after any accepted SetStep.
        /// </summary>
        private long stepNumber;
    }
}
