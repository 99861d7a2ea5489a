using System;
using Microsoft.Win32;

namespace PELRIMEX
{
	/// <summary>
	/// Windows versions in release order, so that they compare with &lt; and &gt;=.
	/// </summary>
	public enum OSVersion
	{
		Unknown,
		WinXP,
		WinVista,
		Win7,
		Win8,
		Win81,
		Win10
	}

	public static class OS
	{
		public static readonly OSVersion OSVersion = Get();

		private static OSVersion Get()
		{
			var v = Environment.OSVersion;
			if (v.Platform != PlatformID.Win32NT)
				return OSVersion.Unknown;
			// A program without a manifest sees Windows 10 and later as 6.2, so the number that
			// Windows keeps in the registry is read first.
			if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null) is int major && major >= 10)
				return OSVersion.Win10;
			var n = v.Version.Major * 10 + v.Version.Minor;
			return n >= 63 ? OSVersion.Win81 : n >= 62 ? OSVersion.Win8 : n >= 61 ? OSVersion.Win7 : n >= 60 ? OSVersion.WinVista : OSVersion.WinXP;
		}
	}
}
