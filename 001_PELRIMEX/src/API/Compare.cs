using System.Runtime.InteropServices;

namespace PELRIMEX.API
{
	/// <summary>
	/// Text comparison calls into Windows.
	/// </summary>
	public static class Compare
	{
		/// <summary>
		/// Compares as Explorer sorts names: digits by their value, so "file2" comes before "file10".
		/// </summary>
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern int StrCmpLogicalW(string psz1, string psz2);
	}
}
