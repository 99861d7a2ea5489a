using System;
using System.IO;

namespace PELRIMEX.Compare
{
	/// <summary>
	/// Sort orders for lists of paths.
	/// </summary>
	public static class Comparer
	{
		/// <summary>
		/// Ascending, ignoring case.
		/// </summary>
		public static readonly Comparison<string> PathAsc = (a, b) => string.Compare(a, b, Str.Case);
		public static readonly Comparison<FileInfo> FileInfoPathAsc = (a, b) => PathAsc(a.FullName, b.FullName);
	}
}
