using System;
using Xunit;

namespace FrontEnd.Tests.JalnoNixServiceTests
{
    /// <summary>
    /// The first start of a scheduled job, counted from fixed dates: start 2024-05-01 (a Wednesday)
    /// at 08:00, or 09:20 for the hourly one.
    /// </summary>
    public class ScheduleTests : IDisposable
    {
        private readonly ServiceSetup setup = new ServiceSetup();

        public void Dispose() => setup.Dispose();

        [Theory]
        [InlineData("Daily", "2024-05-01 08:00", "2024-05-08 10:00", "22:00:00")]           // passed today: tomorrow
        [InlineData("Daily", "2024-05-10 08:00", "2024-05-08 10:00", "1.22:00:00")]         // a start date ahead
        [InlineData("Weekly", "2024-05-01 08:00", "2024-05-08 10:00", "6.22:00:00")]        // its weekday, passed: next week
        [InlineData("Weekly", "2024-05-01 08:00", "2024-05-10 10:00", "4.22:00:00")]        // Friday to Wednesday
        [InlineData("Monthly", "2024-05-15 08:00", "2024-06-15 10:00", "29.22:00:00")]      // its day, passed: next month
        [InlineData("Monthly", "2024-05-15 08:00", "2024-06-28 10:00", "16.22:00:00")]      // past its day: next month
        [InlineData("Mon - Fri", "2024-05-01 08:00", "2024-05-10 10:00", "2.22:00:00")]     // Friday, passed: Monday
        [InlineData("Hourly", "2024-05-01 09:20", "2024-05-08 14:45", "00:35:00")]          // the next :20
        public void FirstStart(string frequency, string start, string now, string expected)
        {
            string job = setup.JobFile("scheduled");
            setup.AddJob(job, frequency, DateTime.Parse(start));
            var loaded = setup.Load("scheduled");

            var countdown = (double)ServiceSetup.Call(loaded.GetType(), loaded, "Countdown", DateTime.Parse(now));

            Assert.Equal(TimeSpan.Parse(expected), TimeSpan.FromMilliseconds(countdown));
        }

        [Fact]
        public void AStartBeyondWhatATimerWaits_IsReachedInSteps()
        {
            // monthly on yesterday's day: 27 days or more ahead, past a timer's 24.8 days
            string job = setup.JobFile("monthly");
            setup.AddJob(job, "Monthly", DateTime.Now.AddDays(-1));

            var loaded = setup.Load("monthly");

            var timer = ServiceSetup.Field<System.Timers.Timer>(loaded, "JobStartCountdownTimer");
            Assert.Equal(int.MaxValue, timer.Interval);
            Assert.True(ServiceSetup.Field<double>(loaded, "_dblCountdownLeft") > 0);
        }
    }
}
