/*
 * Checks the progress arithmetic. It covers stepping, percentages and timing after a real wait for
 * NamedProgress, range guards for Progress, and how ProgressCounter splits 100 percent into steps.
 */
using System.Threading;
using Evberen.XO.Utility.ProgressHandling;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void ProgressStepsAndReportsPercentagesRatesAndTimes()
        {
            NamedProgress progress = new NamedProgress(100, 300);

            // A step of 0 is refused and 5 is accepted. Three steps of 5 and then one more bring
            // the position to 20.
            Assert.True(progress.SetStep(5));
            Assert.False(progress.SetStep(0));
            Assert.True(progress.StepIt(3));
            Assert.False(progress.StepIt(0));
            progress.StepIt();
            Assert.Equal(20, progress.CurrentPosition);
            // In a 200-wide range, 20 is 10 percent and leaves 180. The rate and the time left
            // stay zero, and IsValid stays false, until enough time has passed.
            Assert.Equal(10, progress.PercentElapsed);
            Assert.Equal(90, progress.PercentLeft);
            Assert.Equal(180, progress.LeftPosition);
            Assert.Equal(0, progress.RatePerSecond);
            Assert.Equal("00:00:00", progress.FormatLeftTime());
            Assert.False(progress.IsValid);

            // A real sleep, so the elapsed time passes the point where IsValid turns true; the
            // expected rates and times depend on it.
            Thread.Sleep(1900);

            Assert.True(progress.IsValid);
            Assert.Equal(10, progress.RatePerSecond);
            Assert.Equal(0, progress.RatePerMinute);
            Assert.Equal(19, progress.LeftSeconds);
            Assert.Equal("00:00:19", progress.FormatLeftTime());
            Assert.Equal("00:00:01", progress.FormatElapsedTime());
            Assert.True(progress.SetCurrentPosition(200));
            Assert.Equal(50, progress.PercentElapsed);
            Assert.InRange(progress.RatePerSecond, 50, 53);

        }

        [Fact]
        public void ProgressKeepsItsRangeValid()
        {
            Progress progress = new Progress();

            // A new Progress accepts 100 but not 101. Max 100 less 50 gives 50, and min 0 plus 10
            // then less 20 gives -10. A move that would make min reach max is refused.
            Assert.False(progress.SetCurrentPosition(101));
            Assert.True(progress.SetCurrentPosition(100));
            Assert.False(progress.DecreaseMaxPosition(100));
            Assert.True(progress.DecreaseMaxPosition(50));
            Assert.False(progress.IncreaseMinPosition(50));
            Assert.True(progress.IncreaseMinPosition(10));
            Assert.False(progress.IncreaseMaxPosition(-1));
            Assert.True(progress.DecreaseMinPosition(20));
            Assert.Equal(-10, progress.MinRange);
            Assert.Equal(50, progress.MaxRange);
            // An empty range of 10 to 10 is ignored, while a valid new range resets the position
            // to 0.
            progress.SetRange(10, 10);
            Assert.Equal(50, progress.MaxRange);
            progress.SetRange(0, 40);
            Assert.Equal(0, progress.CurrentPosition);
            Assert.Equal(40, progress.MaxRange);
        }

        [Fact]
        public void ProgressCounterSharesOutPercentSteps()
        {
            ProgressCounter counter = new ProgressCounter(3);

            // 100 split into 3 steps truncates to 33 and 66, and the last step gives 100. A call
            // past the end stays at 100 but still counts a fourth step.
            Assert.Equal(33, counter.GetNextProgressValue());
            Assert.Equal(66, counter.GetNextProgressValue());
            Assert.Equal(100, counter.GetNextProgressValue());
            Assert.Equal(100, counter.GetNextProgressValue());
            Assert.Equal(4, counter.CurrentProgressSteps);
        }
    }
}
