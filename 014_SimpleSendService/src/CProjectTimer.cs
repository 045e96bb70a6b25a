/*
 * Holds one project's schedule, read from the project file once in the constructor, and answers
 * whether a given moment is a run day and a run minute. The service checks both on each minute
 * tick and starts the project when both are true.
 */
using System;

namespace SimpleSendService
{
    public class CProjectTimer
    {

        long m_lInterval = 0;
        bool m_bMulti = false;

        public CProjectTimer(string projFileName)
        {
            bool bIsBackup = false;
            SimpleSend.BLL.CProject proj = SimpleSend.BLL.CProject.Open(projFileName, ref bIsBackup);
            FileName = projFileName;
            StartTime = proj.StartTime;
            Interval = proj.Interval;
            HoursMins = proj.HoursMins;
            Frequency = proj.Frequency;
            MoreThanDaily = proj.MoreThanDaily;
        }

        private string m_sFileName = string.Empty;
        private System.DateTime m_startTime = System.DateTime.Now;
        private string m_sHoursMins = string.Empty;
        private string m_sFrequency = string.Empty;

        public string FileName
        {
            get { return m_sFileName; }
            set { m_sFileName = value; }
        }
        public System.DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }
        public long Interval
        {
            get { return m_lInterval; }
            set { m_lInterval = value; }
        }

        public string HoursMins
        {
            get { return m_sHoursMins; }
            set { m_sHoursMins = value; }
        }

        public string Frequency
        {
            get { return m_sFrequency; }
            set { m_sFrequency = value; }
        }

        public bool MoreThanDaily
        {
            get { return m_bMulti; }
            set { m_bMulti = value; }
        }

        /// <summary>
        /// Frequency must be exactly Daily, Mon-Fri, Weekly or Monthly; any other value never
        /// matches. Weekly uses the start date's weekday and Monthly its day of the month, so a
        /// start on the 31st matches only months that have a 31st.
        /// </summary>
        public bool isRunDay(DateTime testTime)
        {
            if (m_sFrequency == "Daily")
            {
                return true;
            }
            if ((m_sFrequency == "Mon-Fri") && (testTime.DayOfWeek != DayOfWeek.Saturday) &&
                (testTime.DayOfWeek != DayOfWeek.Sunday))
            {
                return true;
            }
            if ((m_sFrequency == "Weekly") && (testTime.DayOfWeek == m_startTime.DayOfWeek))
            {
                return true;
            }
            if ((m_sFrequency == "Monthly") && (testTime.Day == m_startTime.Day))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A time whose hour and minute equal the start's always matches. With MoreThanDaily, the
        /// whole minutes since StartTime must be a multiple of Interval, read as minutes when
        /// HoursMins is Mins and as hours otherwise. Start 08:00, 15 Mins, test 09:45: 105 % 15 =
        /// 0, so it runs. An interval of 2 hours tested at 11:00: 180 % 120 = 60, so it does not.
        /// </summary>
        public bool isRunTime(DateTime testTime)
        {
            if ((testTime.Hour == m_startTime.Hour) && (testTime.Minute == m_startTime.Minute))
            {
                return true;
            }

            if (m_bMulti)
            {
                if (m_sHoursMins == "Mins")
                {
                    TimeSpan span = testTime.Subtract(m_startTime);
                    if (((long)span.TotalMinutes % m_lInterval) == 0)
                    {
                        return true;
                    }
                    return false;
                }
                if (((long)testTime.Subtract(m_startTime).TotalMinutes % (m_lInterval * 60)) == 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
