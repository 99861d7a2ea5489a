namespace PELRIMEX.IO
{
    /// <summary>
    ///  Wrapper class for binding targets which might be Windows libraries
    /// </summary>
    public sealed class LibraryPath : FolderPath
    {

        /// <summary>
        /// Marks a Windows library rather than a plain folder.
        /// </summary>
        public bool IsLibrary { get; set; }

        /// <summary>
        /// Sets the inherited properties directly because the base offers a parameterless
        /// constructor.
        /// </summary>
        public LibraryPath(string folderPath, bool includeSubfolders, bool isLibrary)
        {
            Path = folderPath;
            IncludeSubfolders = includeSubfolders;
            IsLibrary = isLibrary;
        }

    }

}
