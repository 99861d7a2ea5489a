using System;
using System.Windows.Forms;
using System.Threading;
using PELRIMEX.Interface;

namespace PELRIMEX.Threads
{
	/// <summary>
	/// Uses ThreadWorkProgress class as object
	/// Useful to have progress/done events
	/// also no need to manage cancel and progress, or updating progress label
	/// </summary>
	public class SingleThread
	{
		private Thread _Thread;
		private bool _ReportProgress;
		//
		private readonly System.Windows.Forms.Timer _Timer;
		//
		public event ThreadWorkDoneEventHandler ThreadWorkDone;
		protected virtual void OnThreadWorkDone(ThreadWorkDoneEventArgs e)
		{
			ThreadWorkDone?.Invoke(this, e);
		}
		//
		public event ThreadWorkProgressEventHandler ThreadWorkProgress;
		protected virtual void OnThreadWorkProgress(ThreadWorkProgressEventArgs e)
		{
			ThreadWorkProgress?.Invoke(this, e);
		}
		// Use
		// Null variables
		/// <summary>
		/// Gets or sets timer interval
		/// </summary>
		public int TimerInterval
		{
			get => _Timer.Interval;
			set => _Timer.Interval = value;
		}
		//
		/// <summary>
		/// Gets task work status
		/// </summary>
		public bool Working { get; private set; }
		// Null objects
		/// <summary>
		/// Gets work progress
		/// </summary>
		public ThreadWorkProgress Progress { get; private set; }
		//
		/// <summary>
		/// Gets or sets whether work was cancelled
		/// </summary>
		public bool Cancelled
		{
			get => Progress.Cancelled;
			set => Progress.Cancelled = value;
		}
		// Null variables
		/// <summary>
		/// Gets or sets whether to report work status
		/// </summary>
		public bool ReportProgress
		{
			get => _ReportProgress;
			set
			{
				// The assignment is the condition, so Progress is reset only when reporting is
				// switched on.
				if (_ReportProgress = value)
					Progress.Reset();
			}
		}
		// Null objects
		/// <summary>
		/// Initialize SingleThread
		/// </summary>
		public SingleThread()
		{
			_Timer = new System.Windows.Forms.Timer();
			Progress = new ThreadWorkProgress();
			_Timer.Interval = 600;
			_Timer.Tick += _Timer_Tick;
			_Timer.Enabled = false;
			_ReportProgress = false;
			Working = false;
		}
		private void _Timer_Tick(object? sender, EventArgs? e)
		{
			// Done is detected only on a tick, so the done event comes up to one TimerInterval
			// after the thread ends.
			if (_Thread != null && !_Thread.IsAlive)
			{
				_Timer.Enabled = false;
				Working = false;
				OnThreadWorkDone(new ThreadWorkDoneEventArgs(Progress.Cancelled));
			}
			else if (_ReportProgress)
			{
				OnThreadWorkProgress(new ThreadWorkProgressEventArgs(Progress));
			}
		}
		/// <summary>
		/// Do threaded work
		/// </summary>
		/// <param name="stopOnAppClose">Whether to stop the thread on main app close</param>
		public void DoWork(bool stopOnAppClose = false)
		{
			if (!Working)
			{
				Working = true;
				// A fresh Progress per run keeps Cancelled and counts from a previous run out of
				// this one.
				Progress = new ThreadWorkProgress();
				_Thread = null;
				// The thread gets this instance as its argument, so Job can reach Progress and
				// Cancelled.
				_Thread = new(Job)
				{
					IsBackground = stopOnAppClose
				};
				_Thread.Start(this);
				_Timer.Enabled = true;
			}
		}
		/// <summary>
		/// Forcefully abort working task on next timer event
		/// </summary>
		public void Abort()
		{
			try
			{
				_Thread.Abort();
			}
			catch (Exception e)
			{
				UI.Say(e.Message, true, true, false);
			}
		}
		// Threaded work
		protected virtual void Job(object? sender)
		{

		}
	}
}
