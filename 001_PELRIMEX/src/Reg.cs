using System;
using Microsoft.Win32;
using PELRIMEX.Interface;

namespace PELRIMEX
{
	/// <summary>
	/// Start-at-login entries in the registry's Run list: the user's, or with admin the machine's.
	/// </summary>
	public static class Reg
	{
		private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

		private static RegistryKey Root(bool admin) => admin ? Registry.LocalMachine : Registry.CurrentUser;

		/// <summary>
		/// Whether an entry starts file. With admin the machine's list is searched too, and
		/// isAdmin tells that the entry found is there.
		/// </summary>
		public static bool IsStartupEnabled(string file, out bool isAdmin, bool admin = false, bool silent = false)
		{
			isAdmin = false;
			try
			{
				foreach (var machine in admin ? new[] { true, false } : new[] { false })
					using (var k = Root(machine).OpenSubKey(RunKey))
						if (k != null)
							foreach (var name in k.GetValueNames())
								if (k.GetValue(name) is string cmd && cmd.IndexOf(file, Str.Case) > -1)
								{
									isAdmin = machine;
									return true;
								}
			}
			catch (Exception e)
			{
				UI.Say(silent, e);
			}
			return false;
		}

		/// <summary>
		/// Adds or replaces the entry name, which starts path with args.
		/// </summary>
		public static bool EnableStartup(string path, string name, string args, bool admin = false, bool silent = false)
		{
			try
			{
				using var k = Root(admin).CreateSubKey(RunKey);
				k.SetValue(name, Str.Join("\"", path, "\"", Str.IsEmpty(args) ? Str.Empty : Str.SP + args));
				return true;
			}
			catch (Exception e)
			{
				UI.Say(silent, e);
			}
			return false;
		}

		/// <summary>
		/// Removes every entry that starts file; none counts as success.
		/// </summary>
		public static bool DisableStartup(string file, bool admin = false, bool silent = false)
		{
			try
			{
				using var k = Root(admin).OpenSubKey(RunKey, true);
				if (k != null)
					foreach (var name in k.GetValueNames())
						if (k.GetValue(name) is string cmd && cmd.IndexOf(file, Str.Case) > -1)
							k.DeleteValue(name);
				return true;
			}
			catch (Exception e)
			{
				UI.Say(silent, e);
			}
			return false;
		}
	}
}
