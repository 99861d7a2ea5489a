using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using PELRIMEX.Interface;

namespace PELRIMEX
{
	/// <summary>
	/// The user and the session the program runs in.
	/// </summary>
	public static class Env
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct LASTINPUTINFO
		{
			public uint cbSize;
			public uint dwTime;
		}
		[DllImport("user32.dll")] private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

		/// <summary>
		/// retry is set when the check itself failed, so that it is made again next time.
		/// </summary>
		public static bool UserIsAdmin(out bool retry, bool silent = false)
		{
			retry = false;
			try
			{
				using var id = WindowsIdentity.GetCurrent();
				return new WindowsPrincipal(id).IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (Exception e)
			{
				retry = true;
				UI.Say(silent, e);
			}
			return false;
		}

		/// <summary>
		/// Milliseconds since the last keyboard or mouse input; false when Windows does not tell.
		/// </summary>
		public static bool GetIdleTime(out int ms)
		{
			var i = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
			ms = 0;
			try
			{
				if (!GetLastInputInfo(ref i))
					return false;
			}
			catch (Exception)
			{
				return false;
			}
			// Both counts wrap together after 49.7 days, so the unsigned difference stays right.
			ms = (int)((uint)Environment.TickCount - i.dwTime);
			return true;
		}
		public static int IdleTime => GetIdleTime(out int ms) ? ms : 0;

		/// <summary>
		/// Milliseconds since the system started, wrapping after 49.7 days.
		/// </summary>
		public static long SystemOnTime => (uint)Environment.TickCount;
	}
}
