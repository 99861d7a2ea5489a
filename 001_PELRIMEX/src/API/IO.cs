using System.Runtime.InteropServices;

namespace PELRIMEX.API
{
	/// <summary>
	/// File calls into Windows.
	/// </summary>
	public static class IO
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool MoveFileW(string existingFileName, string newFileName);

		/// <summary>
		/// Moves or renames a file or folder; unlike Directory.Move, a change of letter case alone
		/// works too.
		/// </summary>
		public static bool MoveFile(string from, string to) => MoveFileW(from, to);
	}
}
