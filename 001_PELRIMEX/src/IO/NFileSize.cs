namespace PELRIMEX.IO
{
	/// <summary>
	/// Represents a file with its size. File, Size
	/// </summary>
	public struct NFileSize
	{
		/// <summary>
		/// NFileSize is a struct, but File is a reference, so copies share the same NFile.
		/// </summary>
		public NFile File { get; set; }
		public ulong Size { get; set; }
	}
}
