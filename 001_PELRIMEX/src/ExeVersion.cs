using System;

namespace PELRIMEX
{
	public static class ExeVersion
	{
		/// <summary>
		/// A version such as 1.2.3.4. Missing parts count as 0, so 1.2 equals 1.2.0.0; build
		/// metadata after a + (1.2.3+commit) is left out.
		/// </summary>
		public static Version From(string version)
		{
			var v = new Version(version.Split('+')[0]);
			return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
		}
	}
}
