/*
 * Provides an application clock built from a start moment plus Stopwatch time, so Now, UtcNow,
 * DayOfWeek and DayOfYear ignore changes to the system clock after Init. Wait and ResetWait share
 * the Cue field to let an action through at most once per interval, and DayChanged also moves Cue.
 * Formatting helpers turn dates into display or file-name strings.
 */
using System;
using System.Diagnostics;
using System.Text;
using static System.DateTime;

namespace PELRIMEX
{
	public static class Time
	{
	#region Fields

		public static DateTime			StartTime = DateTime.Now;

		private static TimeSpan			Cue		  = TimeSpan.Zero;
		/// <summary>
		/// Taken from StartTime when the type initialises, and not reset by Init.
		/// </summary>
		private static int				Day		  = StartTime.DayOfYear;

		/// <summary>
		/// Not running until Init, so until then Now stays at StartTime.
		/// </summary>
		private static readonly Stopwatch SW	  = new Stopwatch();

	#endregion


	#region Methods

		/// <summary>
		/// Restarts the stopwatch from zero and clears Cue, so earlier Wait intervals start over.
		/// </summary>
		public static void Init()
		{
			StartTime = DateTime.Now;
			if( SW.IsRunning )
			{   SW.Stop();
				SW.Reset();
				SW.Start(); }
			else
				SW.Start();

			Cue		  = TimeSpan.Zero;
		}


		public static TimeSpan Elapsed
		{
			get { return SW.Elapsed; }
		}


		/// <summary>
		/// Example: Cue 0 and t of 5 s give false at 3 s and true at 5.2 s, which moves Cue to 5.2
		/// s; the next true comes at 10.2 s or later. With Cue at zero, the first call passes once
		/// t has elapsed since Init.
		/// </summary>
		public static bool Wait( TimeSpan t )
		{
			if( SW.Elapsed - Cue < t )
				return false;   //Not yet

			Cue = SW.Elapsed;
			return true;
		}

		public static void ResetWait()
		{
			// Starts a new interval without letting an action through.
			Cue = SW.Elapsed;
		}

		public static bool DayChanged
		{
			get
			{
				// Reading this has side effects: it updates Day and Cue, so only the first read
				// after the day rolls over returns true. The day comes from the computed Now.
				if( DayOfYear != Day )
					{ Day  = DayOfYear;
					  Cue  = SW.Elapsed;
						return true; }
				else
					return false;
			}
		}

		public static int DayOfWeek
		{
			get { return (int)Now.DayOfWeek; }
		}

		public static int DayOfYear
		{
			get { return Now.DayOfYear; }
		}


		public static DateTime Now
		{
			// Drift between the stopwatch and the system clock is never corrected.
			get { return StartTime + SW.Elapsed; }
		}

		public static DateTime UtcNow
		{
			get { return StartTime.ToUniversalTime() + SW.Elapsed; }
		}


		public static DateTime GetWeekStart()
		{
			return GetWeekStart( Now );
		}

		public static int FirstDayOfWeek
		{
			get { return (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; }
		}

		/// <summary>
		/// Example: Wednesday (3) with Monday (1) first goes back 2 days to Monday, and Sunday (0)
		/// goes back 6 days.
		/// </summary>
		public static DateTime GetWeekStart( DateTime now )
		{
			// Adding 7 keeps the difference from going negative before the modulo. Example: with
			// Sunday (0) first, Saturday (6) goes back 6 days. Taking .Date drops the time of day.
			return now.Date.AddDays( ( ( 7 + (int)now.Date.DayOfWeek -
			                           (int)System.Globalization.CultureInfo.CurrentCulture.
									                                    DateTimeFormat.FirstDayOfWeek ) % 7 ) * -1 );
		}


		public static string ToStr( bool fileName = false )
		{
			// Reads the system clock, not Time.Now, unlike AsText.
			DateTime dt = DateTime.Now;

			var sb = new StringBuilder();

			// The file-name form has no colons, since Windows file names cannot contain them, and
			// it adds seconds. The display form stops at minutes.
			if( fileName )
			{
				sb.Append	( dt.Year .ToString() );
				sb.Append	( "-" );
				sb.Append	( dt.Month.ToString( "00" ) );
				sb.Append	( "-" );
				sb.Append	( dt.Day  .ToString( "00" ) );
				sb.Append	( Str.US );
				sb.Append	( dt.Hour  .ToString( "00"   ) );
				sb.Append	( "-" );
				sb.Append	( dt.Minute.ToString( "00"   ) );
				sb.Append	( Str.US );
				sb.Append	( dt.Second.ToString( "00"   ) );
			}
			else
			{   sb.Append	( dt.Year .ToString( ) );
				sb.Append	( "." );
				sb.Append	( dt.Month.ToString( "00" ) );
				sb.Append	( "." );
				sb.Append	( dt.Day  .ToString( "00" ) );
				sb.Append	( "-" );
				sb.Append	( dt.Hour  .ToString( "00" ) );
				sb.Append	( ":" );
				sb.Append	( dt.Minute.ToString( "00" ) );
			}

			return sb.ToString();
		}

		public static string ToStr( DateTime dt, bool fileName = false )
		{
			var sb = new StringBuilder();

			if( fileName )
			{
				sb.Append	( dt.Year .ToString() );
				sb.Append	( "-" );
				sb.Append	( dt.Month.ToString( "00" ) );
				sb.Append	( "-" );
				sb.Append	( dt.Day  .ToString( "00" ) );
				sb.Append	( Str.US );
				sb.Append	( dt.Hour  .ToString( "00"   ) );
				sb.Append	( "-" );
				sb.Append	( dt.Minute.ToString( "00"   ) );
				sb.Append	( Str.US );
				sb.Append	( dt.Second.ToString( "00"   ) );
			}
			else
			{   sb.Append	( dt.Year .ToString( ) );
				sb.Append	( "." );
				sb.Append	( dt.Month.ToString( "00" ) );
				sb.Append	( "." );
				sb.Append	( dt.Day  .ToString( "00" ) );
				sb.Append	( "-" );
				sb.Append	( dt.Hour  .ToString( "00" ) );
				sb.Append	( ":" );
				sb.Append	( dt.Minute.ToString( "00" ) );
			}

			return sb.ToString();
		}

		public static string AsText
		{
			// Same layout as the display form of ToStr, but based on Time.Now.
			get { var sb = new StringBuilder();
		          var dt = Now;
			      sb.Append ( dt.Year      .ToString(      ) );
			      sb.Append (  "."				             );
			      sb.Append ( dt.Month     .ToString( "00" ) );
			      sb.Append (  "."				             );
			      sb.Append ( dt.Day       .ToString( "00" ) );
			      sb.Append (  "-"				             );
			      sb.Append ( dt.Hour      .ToString( "00" ) );
			      sb.Append (  ":"				             );
			      sb.Append ( dt.Minute    .ToString( "00" ) );
			      return sb.ToString(); }
		}

	#endregion
	}
}
