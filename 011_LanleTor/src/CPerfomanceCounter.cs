/*
 * Measures elapsed time in seconds between Start and a later Finish or FinishFormatted, using
 * Stopwatch timestamps. Start stores the tick count, and each finish call subtracts it from the
 * current ticks and divides by ticks per second. Finish without a prior Start measures from tick
 * zero.
 */
using System;

namespace LanleTor
{
	/// <summary>
	///  Performance Counter
	/// </summary>
	public class CPerfomanceCounter
	{
		//	
		//	Private
		//	
		private long m_iStart;


		//	
		//	High-resolution counter (Stopwatch reads the same counter as kernel32 and also runs on Mono)
		//	
		private static bool QueryPerformanceCounter(
			ref long performanceCount) { performanceCount = System.Diagnostics.Stopwatch.GetTimestamp(); return true; }
		private static bool QueryPerformanceFrequency(
			ref long frequency) { frequency = System.Diagnostics.Stopwatch.Frequency; return true; }
		//	
		//	Public
		//	
		public void Start()
		{
			m_iStart = 0;
			QueryPerformanceCounter(ref m_iStart);
		}
		//	
		public float Finish()
		{
			Int64 Finish = 0;
			QueryPerformanceCounter(ref Finish);

			Int64 Frequency = 0;
			QueryPerformanceFrequency(ref Frequency);

			// For example, 25,000,000 ticks at 10,000,000 ticks per second gives 2.5 seconds.
			return (float)(Finish - m_iStart) / (float)Frequency;
		}
		//	
		public string FinishFormatted()
		{
			Int64 Finish = 0;
			QueryPerformanceCounter(ref Finish);

			Int64 Frequency = 0;
			QueryPerformanceFrequency(ref Frequency);

			float fResult = (float)(Finish - m_iStart) / (float)Frequency;

			return string.Format("Execution time (sec): {0:### ### ##0.0000}", fResult);
		}
	}
}
