/*
 * Wraps System.IO and the Visual Basic FileSystem recycle call in static helpers that test,
 * create, move, rename, delete, recycle and list directories, and that pick an unused folder name.
 * Most bool-returning helpers catch exceptions, pass them to UI.Say unless silent is set, and
 * return false. The void overloads of ForceDelete, Recycle and ForceRecycle let exceptions reach
 * the caller. The listing helpers assign their out lists and counts before any I/O, so a missing
 * folder or a failed listing still leaves the caller with an empty, non-null list. Extension
 * filters are applied to path suffixes after every file has been enumerated with Str.Asterisk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using SearchOption = System.IO.SearchOption;
using PELRIMEX.Interface;

namespace PELRIMEX.IO
{
    public static class Folders
    {
        public static bool Is(string dir)
        {
            return Directory.Exists(dir);
        }

        public static bool Missing(string dir)
        {
            return !Directory.Exists(dir);
        }

        /// <summary>
        /// Returns true when the folder already exists or has been created.
        /// Directory.CreateDirectory also creates any missing parent folders, so a nested path
        /// needs only one call.
        /// </summary>
        public static bool Create(string path, bool silent = false)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false with no message when the source folder does not exist. Directory.Move
        /// throws when the target already exists; that exception lands in the catch, which also
        /// returns false.
        /// </summary>
        public static bool Move(string from, string to, bool silent = false)
        {
            try
            {
                if (Directory.Exists(from))
                {
                    Directory.Move(from, to);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Renames only within the same parent folder. The parents taken from Paths.GetDir are
        /// compared with Str.Case, and a different parent returns false with no message. An
        /// unchanged name returns true without touching the disk.
        /// </summary>
        public static bool Rename(string from, string to, bool silent = false)
        {
            try
            {
                if (Directory.Exists(from))
                {
                    string cur_dir = Paths.GetDir(from),
                        new_dir = Paths.GetDir(to);

                    if (cur_dir.Equals(new_dir, Str.Case))
                    {
                        if (Paths.GetName(from) != Paths.GetName(to))
                        {
                            // When API.IO.MoveFile returns false, this message is shown through
                            // UI.Say whether or not silent is set; silent only governs exceptions.
                            if (!API.IO.MoveFile(from, to))
                            {
                                UI.Say(Translate.Trans.Get("Failed to rename directory:") + Str.NL + from, true);
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// A missing folder counts as success and returns true. An existing folder is removed
        /// together with all its contents because of the recursive flag.
        /// </summary>
        public static bool Delete(string dir, bool silent = false)
        {
            try
            {
                if (Is(dir))
                {
                    Directory.Delete(dir, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Passing null as the skip file sends DeleteFilesExcept down its branches that skip no
        /// file.
        /// </summary>
        public static bool DeleteFiles(string dir, string extWithDot, bool searchSubfolders = false, bool silent = false)
        {
            return DeleteFilesExcept(dir, extWithDot, null, searchSubfolders, silent);
        }

        /// <summary>
        /// Returns false when dir does not exist. Once the loops have run it returns true even if
        /// some files stayed, because the result of Files.Delete is not checked. An empty
        /// extWithDot matches every file. skipFile is compared with Str.NotEqual against the full
        /// paths that Directory.GetFiles returns, so it has to be given in that form to be kept.
        /// </summary>
        public static bool DeleteFilesExcept(string dir, string extWithDot, string skipFile, bool searchSubfolders = false, bool silent = false)
        {
            try
            {
                if (Is(dir))
                {
                    string[] files = Directory.GetFiles(dir, Str.Asterisk, searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                    // The four loops cover the four combinations of an empty or set extension and
                    // an empty or set skip file. For example, extWithDot ".log" with no skip file
                    // deletes "x.log" and keeps "x.log.bak", because only the end of each path is
                    // tested.
                    if (Str.IsEmpty(extWithDot))
                    {
                        if (Str.IsEmpty(skipFile))
                        {
                            for (int i = 0, count = files.Length; i < count; i++)
                            {
                                Files.Delete(files[i], silent);
                            }
                        }
                        else
                        {
                            for (int i = 0, count = files.Length; i < count; i++)
                            {
                                string file = files[i];
                                if (Str.NotEqual(file, skipFile))
                                {
                                    Files.Delete(file, silent);
                                }
                            }
                        }
                    }
                    else if (Str.IsEmpty(skipFile))
                    {
                        for (int i = 0, count = files.Length; i < count; i++)
                        {
                            string file = files[i];
                            if (file.EndsWith(extWithDot, Str.Case))
                            {
                                Files.Delete(file, silent);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0, count = files.Length; i < count; i++)
                        {
                            string file = files[i];
                            if (file.EndsWith(extWithDot, Str.Case) && Str.NotEqual(file, skipFile))
                            {
                                Files.Delete(file, silent);
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Passes silent through to UI.Say, whereas the methods above test silent
                // themselves.
                UI.Say(silent, ex);
            }
            return false;
        }

        /// <summary>
        /// Recursive delete. On an access error it clears attributes on the folder and every file
        /// below it, then retries the recursive delete. Exceptions from the retry propagate to the
        /// caller.
        /// </summary>
        public static void ForceDelete(string folder)
        {
            try
            {
                Directory.Delete(folder, true);
            }
            catch (UnauthorizedAccessException)
            {
                // Only the files and the top folder are reset to Normal; the subfolders below keep
                // their own attributes.
                File.SetAttributes(folder, FileAttributes.Normal);
                foreach (string f in Directory.GetFiles(folder, Str.Asterisk, SearchOption.AllDirectories))
                {
                    File.SetAttributes(f, FileAttributes.Normal);
                }
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Runs the void overload, and reports any exception, the retry's included, as false.
        /// </summary>
        public static bool ForceDelete(string folder, bool silent = false)
        {
            try
            {
                ForceDelete(folder);
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the folder to the Recycle Bin. OnlyErrorDialogs limits the UI to error dialogs,
        /// and UICancelOption.DoNothing means a user cancel raises no exception. Other errors
        /// propagate.
        /// </summary>
        public static void Recycle(string folder)
        {
            FileSystem.DeleteDirectory(folder, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
        }

        /// <summary>
        /// Makes the same call as the void overload, but reports exceptions unless silent is set
        /// and turns them into false.
        /// </summary>
        public static bool Recycle(string folder, bool silent = false)
        {
            try
            {
                FileSystem.DeleteDirectory(folder, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
                return true;
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// On an access error it clears the attributes of the folder and of the files directly
        /// inside it, then recycles again. Directory.GetFiles without a search option lists only
        /// the top level, so deeper files are not reset. Errors from the retry, and any other
        /// failure, propagate.
        /// </summary>
        public static void ForceRecycle(string folder)
        {
            try
            {
                FileSystem.DeleteDirectory(folder, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
            }
            catch (UnauthorizedAccessException)
            {
                File.SetAttributes(folder, FileAttributes.Normal);
                foreach (string f in Directory.GetFiles(folder))
                {
                    File.SetAttributes(f, FileAttributes.Normal);
                }
                FileSystem.DeleteDirectory(folder, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
            }
        }

        /// <summary>
        /// An exception thrown by the retry inside the UnauthorizedAccessException handler is not
        /// caught by the general handler below it, so it reaches the caller rather than returning
        /// false. Any other failure of the first attempt is reported unless silent is set, and
        /// returns false.
        /// </summary>
        public static bool ForceRecycle(string folder, bool silent = false)
        {
            try
            {
                FileSystem.DeleteDirectory(folder, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
            }
            catch (UnauthorizedAccessException)
            {
                File.SetAttributes(folder, FileAttributes.Normal);
                foreach (string f in Directory.GetFiles(folder))
                {
                    File.SetAttributes(f, FileAttributes.Normal);
                }
                FileSystem.DeleteDirectory(folder, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UI.Say(ex);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds a folder path that does not exist yet and writes it back through the ref argument,
        /// but only on success. Only the parent folder is created, through Folders.Create; the
        /// returned folder itself is not. If Folders.Create fails, the method returns false and
        /// leaves the ref value unchanged.
        /// </summary>
        public static bool GetAvailablePath(ref string firstFolderPathToTryNotEndingWithDS, bool appendTime = false, bool silent = false)
        {
            string path = firstFolderPathToTryNotEndingWithDS,
                dir = Paths.GetDir(path),
                name = Paths.GetName(path);

            if (appendTime)
            {
                // With appendTime, the first candidate is the name followed by the current time
                // from Time.ToStr in parentheses, in the same parent folder.
                path = Str.Join(dir, Str.DS, name, " (", Time.ToStr(DateTime.Now, true), ")");
            }

            if (!Folders.Create(dir, silent))
            {
                return false;
            }

            if (Directory.Exists(path))
            {
                // Counter suffixes start at 02 and are padded to two digits by the "00" format.
                // For example, if "Backup" exists, the candidates are "Backup (02)", "Backup (03)"
                // and so on until Directory.Exists returns false. Past 99 the format gives three
                // digits, such as "Backup (100)".
                int i = 2; 
                if (appendTime)
                {
                    // The time is read again for every candidate, so with appendTime the time part
                    // can change from one attempt to the next, giving names such as "Backup
                    // (<time> (02))".
                    path = Str.Join(dir, Str.DS, name, " (", Time.ToStr(DateTime.Now, true), " (", (i++).ToString("00"), "))");
                }
                else
                {
                    path = Str.Join(dir, Str.DS, name, " (", (i++).ToString("00"), ")");
                }

                while (Directory.Exists(path))
                {
                    if (appendTime)
                    {
                        path = Str.Join(dir, Str.DS, name, " (", Time.ToStr(DateTime.Now, true), " (", (i++).ToString("00"), "))");
                    }
                    else
                    {
                        path = Str.Join(dir, Str.DS, name, " (", (i++).ToString("00"), ")");
                    }
                }
            }
            firstFolderPathToTryNotEndingWithDS = path;
            return true;
        }

        /// <summary>
        /// Returns false with an empty list when dir is missing or the listing fails. filter is
        /// passed to Directory.GetDirectories as its search pattern, and "*" matches every name.
        /// </summary>
        public static bool GetDirs(string dir, out List<string> dirs, out int count, bool searchSubfolders = false, string filter = "*", bool silent = false)
        {
            dirs = new List<string>();
            count = 0;
            try
            {
                if (Is(dir))
                {
                    dirs.AddRange(Directory.GetDirectories(dir, filter, searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
                    count = dirs.Count;
                    return true;
                }
            }
            catch (Exception ex)
            {
                UI.Say(silent, ex);
            }
            return false;
        }

        /// <summary>
        /// Works like the string overload, but wraps each path in a DirectoryInfo.
        /// </summary>
        public static bool GetDirs(string dir, out List<DirectoryInfo> dirs, out int count, bool searchSubfolders = false, string filter = "*", bool silent = false)
        {
            dirs = new List<DirectoryInfo>();
            count = 0;
            try
            {
                if (Is(dir))
                {
                    string[] de = Directory.GetDirectories(dir, filter, searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                    count = de.Length;
                    for (int i = 0; i < count; i++)
                    {
                        dirs.Add(new DirectoryInfo(de[i]));
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                UI.Say(silent, ex);
            }
            return false;
        }

        /// <summary>
        /// An empty extWithDot keeps every file; otherwise only paths that end with it under
        /// Str.Case are kept. Whenever the method returns true, count equals files.Count.
        /// </summary>
        public static bool GetFiles(string dir, string extWithDot, out List<string> files, out int count, bool searchSubfolders = false, bool silent = false)
        {
            files = new List<string>();
            count = 0;
            try
            {
                if (Is(dir))
                {
                    string[] fs = Directory.GetFiles(dir, Str.Asterisk, searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                    if (Str.IsEmpty(extWithDot))
                    {
                        files.AddRange(fs);
                    }
                    else
                    {
                        for (int i = 0, count2 = fs.Length; i < count2; i++)
                        {
                            if (fs[i].EndsWith(extWithDot, Str.Case))
                            {
                                files.Add(fs[i]);
                            }
                        }
                    }
                    count = files.Count;
                    return true;
                }
            }
            catch (Exception ex)
            {
                UI.Say(silent, ex);
            }
            return false;
        }

        /// <summary>
        /// Sorts with Comparer.PathAsc even when GetFiles returned false. In that case the list is
        /// empty, so the sort changes nothing.
        /// </summary>
        public static bool GetFilesSorted(string dir, string extWithDot, out List<string> files, out int count, bool searchSubfolders = false, bool silent = false)
        {
            bool result = GetFiles(dir, extWithDot, out files, out count, searchSubfolders, silent);
            files.Sort(PELRIMEX.Compare.Comparer.PathAsc);
            return result;
        }

        /// <summary>
        /// FileInfo variant of the string GetFiles, with the same filter rules and return values.
        /// </summary>
        public static bool GetFiles(string dir, string extWithDot, out List<FileInfo> files, out int count, bool searchSubfolders = false, bool silent = false)
        {
            files = new List<FileInfo>();
            count = 0;
            try
            {
                if (Is(dir))
                {
                    string[] fs = Directory.GetFiles(dir, Str.Asterisk, searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                    if (Str.IsEmpty(extWithDot))
                    {
                        for (int i = 0, count2 = fs.Length; i < count2; i++)
                        {
                            files.Add(new FileInfo(fs[i]));
                        }
                    }
                    else
                    {
                        for (int i = 0, count2 = fs.Length; i < count2; i++)
                        {
                            if (fs[i].EndsWith(extWithDot, Str.Case))
                            {
                                files.Add(new FileInfo(fs[i]));
                            }
                        }
                    }
                    count = files.Count;
                    return true;
                }
            }
            catch (Exception ex)
            {
                UI.Say(silent, ex);
            }
            return false;
        }

        /// <summary>
        /// Same as the string variant, but sorts with FileInfoPathAsc.
        /// </summary>
        public static bool GetFilesSorted(string dir, string extWithDot, out List<FileInfo> files, out int count, bool searchSubfolders = false, bool silent = false)
        {
            bool result = GetFiles(dir, extWithDot, out files, out count, searchSubfolders, silent);
            files.Sort(PELRIMEX.Compare.Comparer.FileInfoPathAsc);
            return result;
        }

        /// <summary>
        /// Looks only in the top directory and takes the first match in the order
        /// Directory.GetFiles returns, which the framework does not guarantee to be sorted. It also
        /// returns true when nothing matched and leaves file as Str.Empty, so callers have to check
        /// file as well as the result.
        /// </summary>
        public static bool GetFirstFile(string dir, string extWithDot, out string file, bool silent = false)
        {
            file = Str.Empty;
            try
            {
                if (Is(dir))
                {
                    string[] files = Directory.GetFiles(dir, Str.Asterisk, SearchOption.TopDirectoryOnly);
                    if (Str.IsEmpty(extWithDot))
                    {
                        if (files.Length != 0)
                        {
                            file = files[0];
                        }
                    }
                    else
                    {
                        for (int i = 0, count2 = files.Length; i < count2; i++)
                        {
                            if (files[i].EndsWith(extWithDot, Str.Case))
                            {
                                file = files[i];
                                break;
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                UI.Say(silent, ex);
            }
            return false;
        }

        /// <summary>
        /// FileInfo variant. When nothing matches, the result is still true and file stays null.
        /// </summary>
        public static bool GetFirstFile(string dir, string extWithDot, out FileInfo file, bool silent = false)
        {
            file = null;
            try
            {
                if (Is(dir))
                {
                    string[] files = Directory.GetFiles(dir, Str.Asterisk, SearchOption.TopDirectoryOnly);
                    if (Str.IsEmpty(extWithDot))
                    {
                        if (files.Length != 0)
                        {
                            file = new FileInfo(files[0]);
                        }
                    }
                    else
                    {
                        for (int i = 0, count2 = files.Length; i < count2; i++)
                        {
                            if (files[i].EndsWith(extWithDot, Str.Case))
                            {
                                file = new FileInfo(files[i]);
                                break;
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                UI.Say(silent, ex);
            }
            return false;
        }
    }
}
