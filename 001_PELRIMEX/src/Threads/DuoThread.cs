using System;
using System.Windows.Forms;
using System.Threading;
using PELRIMEX.Interface;

namespace PELRIMEX.Threads
{
	/// <summary>
	/// Threaded two processes, without height/width reference (unlike old TwoCore class)
	/// </summary>
	public class DuoThread
	{
		private Thread _ThreadOne;
		private Thread _ThreadTwo;
		//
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
		// Null variables
		/// <summary>
		/// Gets or sets whether to report work status
		/// </summary>
		public bool ReportProgress
		{
			get => _ReportProgress;
			set => _ReportProgress = value;
		}
		// Null objects
		/// <summary>
		/// Gets work progress
		/// </summary>
		public ThreadWorkProgress Work { get; }
		// Object variables
		/// <summary>
		/// Initialize DuoThread
		/// </summary>
		public DuoThread()
		{
			_Timer = new System.Windows.Forms.Timer();
			Work = new ThreadWorkProgress();
			_Timer.Interval = 600;
			_Timer.Tick += _Timer_Tick;
			_Timer.Enabled = false;
			_ReportProgress = false;
			Working = false;
		}
		private void _Timer_Tick(object? sender, EventArgs? e)
		{
			// Work counts as done once both threads have ended.
			if (_ThreadOne != null && !_ThreadOne.IsAlive && _ThreadTwo != null && !_ThreadTwo.IsAlive)
			{
				_Timer.Enabled = false;
				Working = false;
				// The Tick handler runs on the UI thread, so done and progress handlers may touch
				// controls directly.
				OnThreadWorkDone(new ThreadWorkDoneEventArgs(Work.Cancelled));
			}
			else if (_ReportProgress)
			{
				// The same Work object is passed each tick, so handlers read live values while the
				// threads keep writing them.
				OnThreadWorkProgress(new ThreadWorkProgressEventArgs(Work));
			}
		}
		/// <summary>
		/// Do threaded work
		/// </summary>
		/// <param name="stopOnAppClose">Whether to stop the thread on main app close</param>
		public void DoWork(bool stopOnAppClose = false)
		{
			// A call while work is running is ignored rather than queued.
			if (!Working)
			{
				Working = true;
				_ThreadOne = new(JobOne);
				_ThreadTwo = new(JobTwo);
				// Background threads are killed when the app exits; foreground ones keep the
				// process alive until they finish.
				_ThreadOne.IsBackground = stopOnAppClose;
				_ThreadTwo.IsBackground = stopOnAppClose;
				_ThreadOne.Start(this);
				_ThreadTwo.Start(this);
				// Enabling the timer last means no tick can see threads that are not started yet.
				_Timer.Enabled = true;
			}
		}
		/// <summary>
		/// Forcefully abort working tasks on next timer event
		/// </summary>
		public void Abort()
		{
			try
			{
				// If DoWork never ran, the null thread throws here and the message is shown
				// instead.
				_ThreadOne.Abort();
				_ThreadTwo.Abort();
			}
			catch (Exception e)
			{
				UI.Say(e.Message, true, true, false);
			}
		}
		// Threaded work
		protected virtual void JobOne(object? sender)
		{

		}
		protected virtual void JobTwo(object? sender)
		{

		}
	}
}
