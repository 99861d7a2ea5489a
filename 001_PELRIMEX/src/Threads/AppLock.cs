using System;
using System.Threading;
using PELRIMEX.Interface;

namespace PELRIMEX.Threads
{
	/// <summary>
	/// Lock if certain mutex is created
	/// Automatically frees lock on app close
	/// Must be disposed otherwise!
	/// </summary>
	public sealed class AppLock : IDisposable
	{
		private readonly Mutex _Mutex;
		private bool _Open;
		/// <summary>
		/// Local\ scopes the name to the current session and Global\ to the whole machine, so the
		/// same id gives two independent locks.
		/// </summary>
		private static string GetName(string id, bool global)
		{
			if (global)
				return @"Global\" + "dravinex_PELRIMEX_" + Sett.AppID.Replace(Str.SP, Str.US) + '_' + id;
			return @"Local\" + "dravinex_PELRIMEX_" + Sett.AppID.Replace(Str.SP, Str.US) + '_' + id;
		}
		//
		public AppLock(string id, bool silent = false, bool global = false)
		{
			try
			{
				// Mutex exists already -> init = false, open = false
				// Mutex created -> init = true, open = true
				_Mutex = new Mutex(true, GetName(id, global), out _Open);
			}
			catch (Exception e)
			{
				// A failed create counts as not open, so the caller treats it as another copy
				// already running.
				_Open = false;
				if (!silent)
					UI.Say(e, true);
			}
		}
		/// <summary>
		/// Check if you can create mutex. Will fail if it already exists and return false.
		/// </summary>
		public static bool IsOpen(string id, bool silent = false, bool global = false)
		{
			try
			{
				// The probe mutex is disposed at once, so this only reports the state at that
				// moment and holds nothing afterwards.
				Mutex mx = new Mutex(true, GetName(id, global), out bool mxOpen);
				mx.Dispose();
				return mxOpen;
			}
			catch (Exception e)
			{
				if (!silent)
					UI.Say(e, true);
				return false;
			}
		}
		/// <summary>
		/// Check if app is already running, by creating a mutex
		/// </summary>
		public static bool IsClosed(string id, bool silent = false, bool global = false)
		{
			try
			{
				Mutex mx = new Mutex(true, GetName(id, global), out bool mxOpen);
				mx.Dispose();
				return !mxOpen;
			}
			catch (Exception e)
			{
				if (!silent)
					UI.Say(e, true);
				// On failure this reports closed, the opposite default of IsOpen, so callers lean
				// toward assuming another copy is running.
				return true;
			}
		}
		public static bool Close(string id, int ms, bool global = false)
		{
			try
			{
				Mutex mx = new Mutex(true, GetName(id, global), out bool mxOpen);
				// Holding the mutex for ms keeps other probes seeing it as taken during that
				// window.
				if (mxOpen)
					Th.Wait(ms);
				mx.Dispose();
				return mxOpen;
			}
			catch
			{
				return false;
			}
		}
		// Use
		public bool Open
		{
			get => _Open;
			set => _Open = value;
		}
		// Null objects
		public bool Closed
		{
			get => !_Open;
			set => _Open = !value;
		}
		// Dispose
		/// <summary>
		/// Release the Mutex and close Mutex handle
		/// </summary>
		public void Dispose()
		{
			// Closing releases the handle, if the constructor made one, after which Open reads
			// true whatever the constructor found.
			_Mutex?.Close();
			_Open = true;
		}
	}
}
