namespace PELRIMEX.IO
{

    /// <summary>
    /// Wrapper class for holding path of folder and value if PELRIMEX should include
    /// subfolders when perfoming IO operations
    /// </summary>
    public class FolderPath
    {

        /// <summary>
        /// Folder to scan, as entered; not normalised here.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// When false, only this folder's own files are covered.
        /// </summary>
        public bool IncludeSubfolders { get; set; }

        public FolderPath() { }

        public FolderPath(string folderPath, bool includeSubfolders)
        {
            Path = folderPath;
            IncludeSubfolders = includeSubfolders;
        }

    }
}
