namespace PELRIMEX.IO
{
	/// <summary>
	/// Represents a file. DirID unique index, Name, Ext, DirPath, DirFileCount, DirLoop.
	/// Path reads all together from dir and name of this struct.
	/// </summary>
	public sealed class NFile
	{
		public int DirID { get; set; }
		public string Name { get; set; }
		public string Ext
		{
			// Ext is computed from Name on each read, so renaming changes it at once.
			get => Paths.GetExt(Name);
		}
		public int DirFileCount
		{
			// DirID indexes the shared DirList arrays, so it must be valid there or this throws.
			get => DirList.FileCounts[DirID];
			set => DirList.FileCounts[DirID] = value;
		}
		public string DirPath
		{
			get => DirList.Get(DirID);
		}
		public string Path
		{
			get => DirList.GetPath(this);
		}
		public NFile(string name, int dirID)
		{
			Name = name;
			DirID = dirID;
		}
	}
}
