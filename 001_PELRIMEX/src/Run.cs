using System;
using System.Diagnostics;
using PELRIMEX.Interface;

namespace PELRIMEX
{
	public static class Run
	{
		/// <summary>
		/// Starts a program, or opens a file or page with the program Windows has for it.
		/// </summary>
		public static bool Exe(string path, string args = null, bool silent = false)
		{
			try
			{
				Process.Start(new ProcessStartInfo(path, args ?? Str.Empty) { UseShellExecute = true });
				return true;
			}
			catch (Exception e)
			{
				UI.Say(silent, e);
			}
			return false;
		}

		/// <summary>
		/// Opens url in the browser; null opens the program's own page on the update server.
		/// </summary>
		public static bool Page(string url, bool silent = false)
			=> Exe(url ?? Sett.UpdateServer + Sett.Product.Replace(Str.SP, Str.US) + "/", null, silent);
	}
}
