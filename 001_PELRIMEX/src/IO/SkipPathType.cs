namespace PELRIMEX.IO
{
	/// <summary>
	/// When the conditional writers of Try skip making a file: see Try.CanCreateFile.
	/// </summary>
	public enum SkipPathType
	{
		/// <summary>Never skip.</summary>
		None,
		/// <summary>The file exists.</summary>
		File,
		/// <summary>The file or the given path exists.</summary>
		SomeFile,
		/// <summary>The file or the given settings file exists.</summary>
		SettFile,
		/// <summary>The file or the given file in its folder exists.</summary>
		FileInDir,
		/// <summary>The file or its folder exists.</summary>
		Dir,
		/// <summary>The file or the given folder exists.</summary>
		SomeDir
	}
}
