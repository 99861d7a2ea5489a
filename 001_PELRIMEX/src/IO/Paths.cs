/*
 * Static helpers that split path strings into folder, name and extension by searching for the last
 * Str.DSC separator and the last dot, and that check paths for invalid characters and read file
 * attributes and special folders. GotDSC and GotDot turn a LastIndexOf result into the index just
 * after the match, with 0 meaning not found. GotExt combines them, and most of the name and
 * extension getters build on these three. The validity checks call UI.Say with a translated
 * message unless silent is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PELRIMEX.Interface;

namespace PELRIMEX.IO
{
    public sealed class Paths
    {
        /// <summary>
        /// Keeps, in their original order, the files whose names end with extWithDot, compared with
        /// the Str.Case comparison; an empty array gives an empty list.
        /// </summary>
        public static List<string> Filter(string extWithDot, params string[] files)
        {
            List<string> filtered = new List<string>();
            for (int i = 0, C = files.Length; i < C; i++)
            {
                if (files[i].EndsWith(extWithDot, Str.Case))
                    filtered.Add(files[i]);
            }
            return filtered;
        }

        public static bool GotDSC(String path, out int nextIndex)
        {
            // Adding 1 to LastIndexOf makes nextIndex the position just after the last separator,
            // or 0 when there is none; for example, with '/' as the separator, "a/b.txt" gives 2
            // and true.
            return (nextIndex = path.LastIndexOf(Str.DSC) + 1) > 0;
        }

        public static bool GotDot(String path, out int nextIndex)
        {
            // Same pattern as GotDSC for the last dot: "a.tar.gz" gives 6, the start of "gz".
            return (nextIndex = path.LastIndexOf('.') + 1) > 0;
        }

        public static bool GotExt(String path, out int nextIndex)
        {
            // An extension needs a dot after the last separator and at least one character after
            // that dot. "dir.x/file" gives false because the dot lies in the folder part, and
            // "file." gives false because nothing follows the dot.
            int pathIndex; if (GotDSC(path, out pathIndex)) return GotDot(path, out nextIndex) && pathIndex < nextIndex && path.Length > nextIndex; else return GotDot(path, out nextIndex) && path.Length > nextIndex;
        }

        public static bool GotExt(String path, int indexAfterDsc, out int nextIndex)
        {
            // The caller passes the index after the separator that it already found, with 0
            // meaning no separator, so the separator search is not repeated.
            if (indexAfterDsc > 0) return GotDot(path, out nextIndex) && indexAfterDsc < nextIndex && path.Length > nextIndex; else return GotDot(path, out nextIndex) && path.Length > nextIndex;
        }

        public static String GetName(String path)
        {
            int fnameIndex;
            if (GotDSC(path, out fnameIndex))
            {
                // A path that ends with a separator has no name part and gives an empty string.
                if (path.Length <= fnameIndex) return Str.Empty;
                else return path.Substring(fnameIndex);
            }
            return path;
        }

        public static bool GetName(String path, out String name)
        {
            int fnameIndex;
            // A path with no separator is a name already, as in the string overload.
            if (!GotDSC(path, out fnameIndex)) { name = path; return true; }
            // False only when the path ends with a separator, in which case name is empty.
            if (path.Length > fnameIndex) { name = path.Substring(fnameIndex); return true; }
            name = Str.Empty;
            return false;
        }

        public static bool NameEquals(String path, String to)
        {
            String name;
            // A path that ends with a separator never matches, because GetName then returns false.
            return GetName(path, out name) && Str.Equal(name, to, false);
        }

        public static String GetNameWithoutExt(String path)
        {
            int fnameIndex; int nameExt;

            if (GotDSC(path, out fnameIndex))
            {
                if (path.Length > fnameIndex)
                    if (GotExt(path, fnameIndex, out nameExt)) return path.Substring(fnameIndex, nameExt - 1 - fnameIndex); else return path.Substring(fnameIndex);
                else return Str.Empty;
            }
            // Here fnameIndex is 0, so GotExt takes its no-separator branch.
            if (GotExt(path, fnameIndex, out nameExt)) return path.Substring(0, nameExt - 1); else return path;
        }

        public static bool GetNameWithoutExt(String path, out String name)
        {
            int fnameIndex; int nameExt;

            if (GotDSC(path, out fnameIndex))
            {
                if (path.Length > fnameIndex)
                    name = GotExt(path, fnameIndex, out nameExt) ? path.Substring(fnameIndex, nameExt - 1 - fnameIndex) : path.Substring(fnameIndex);
                else { name = Str.Empty; return false; }
            }
            else
                name = GotExt(path, fnameIndex, out nameExt) ? path.Substring(0, nameExt - 1) : path;
            return true;
        }

        public static String GetExt(String path)
        {
            int ext;
            // The extension is returned without its dot: "a.tar.gz" gives "gz", and a path without
            // an extension gives an empty string.
            if (GotExt(path, out ext)) return path.Substring(ext);
            return Str.Empty;
        }

        /// <summary>
        /// Returns the name without its extension and passes the extension, without its dot,
        /// through ext. For "x/y.cs" that is "y" and "cs".
        /// </summary>
        public static String GetNameAndExt(String path, out String ext)
        {
            int fnameIndex;

            if (GotDSC(path, out fnameIndex))
            {
                if (path.Length > fnameIndex)
                {
                    int nameExt;
                    if (GotExt(path, fnameIndex, out nameExt))
                    {
                        ext = path.Substring(nameExt);
                        return path.Substring(fnameIndex, nameExt - 1 - fnameIndex);
                    }
                    else
                    {
                        ext = Str.Empty;
                        return path.Substring(fnameIndex);
                    }
                }
                else return ext = Str.Empty;
            }
            else
            {
                int nameExt;
                if (GotExt(path, fnameIndex, out nameExt))
                {
                    ext = path.Substring(nameExt);
                    return path.Substring(0, nameExt - 1);
                }
                ext = Str.Empty;
                return path;
            }
        }

        /// <summary>
        /// Like GetNameAndExt, but the input is treated as a bare name. GotExt still checks for
        /// separators, so a dot inside a folder part is not taken as an extension.
        /// </summary>
        public static String GetNameAndExtFromName(String name, out String ext)
        {
            int ext_loc;

            if (GotExt(name, out ext_loc))
            {
                ext = name.Substring(ext_loc);
                return name.Substring(0, ext_loc - 1);
            }

            ext = Str.Empty;
            return name;
        }

        public static String RemoveExt(String fileName)
        {
            // Separators are not checked here: the cut is at the last dot anywhere in the string,
            // unless that dot is the final character.
            int extind; if (GotDot(fileName, out extind) && fileName.Length > extind) return fileName.Substring(0, extind - 1); else return fileName;
        }

        public static String ReplaceExt(String path, String extWithoutDot)
        {
            int pathIndex = path.LastIndexOf(Str.DSC) + 1; // -1 + 1 = 0
            int extIndex = path.LastIndexOf('.') + 1; // -1 + 1 = 0
            // The text after the last dot is replaced only when that dot lies after the last
            // separator and is not the final character.
            if (extIndex > pathIndex && path.Length > extIndex) return path.Substring(0, extIndex) + extWithoutDot;

            // In every other case a dot and the new extension are appended: "a/b" becomes
            // "a/b.txt", and "a/b." becomes "a/b..txt" because a trailing dot does not count as an
            // extension.
            return path + '.' + extWithoutDot;
        }

        public static String GetExtWithDot(String path)
        {
            int pathIndex = path.LastIndexOf(Str.DSC) + 1; // -1 + 1 = 0
            int extIndex = path.LastIndexOf('.') + 1; // -1 + 1 = 0
            if (extIndex > pathIndex)
                if (path.Length > extIndex) return path.Substring(extIndex - 1);
            return Str.Empty;
        }

        public static String GetDir(String path)
        {
            int dirInd = path.LastIndexOf(Str.DSC);
            // The check is dirInd > 0, so a path whose only separator is its first character, such
            // as "/x", gives an empty folder. A path with no separator is returned whole only when
            // it ends with Str.VS.
            if (dirInd > 0) return path.Substring(0, dirInd);
            else if (dirInd < 0 && path.EndsWith(Str.VS)) return path; else return Str.Empty;
        }

        public static bool GetDir(String path, out String dir)
        {
            int dirInd = path.LastIndexOf(Str.DSC);
            // The out overload returns false exactly in the cases where the string overload
            // returns an empty string.
            if (dirInd > 0) { dir = path.Substring(0, dirInd); }
            else if (dirInd < 0 && path.EndsWith(Str.VS)) { dir = path; }
            else { dir = Str.Empty; return false; }
            return true;
        }

        public static String GetDirDS(String path)
        {
            int dirInd = path.LastIndexOf(Str.DSC);
            // The result keeps the trailing separator; Str.DS is appended in the Str.VS case, and
            // Str.DS alone is returned when no folder is found.
            if (dirInd > 0) return path.Substring(0, dirInd + 1);
            else if (dirInd < 0 && path.EndsWith(Str.VS)) return path + Str.DS; else return Str.DS;
        }

        public static bool GetDirDS(String path, out String dir)
        {
            int dirInd = path.LastIndexOf(Str.DSC);
            if (dirInd > 0) { dir = path.Substring(0, dirInd + 1); }
            else if (dirInd < 0 && path.EndsWith(Str.VS)) { dir = path + Str.DS; }
            else { dir = Str.DS; return false; }
            return true;
        }

        public static String GetDir(String path, bool addDS)
        {
            int dirInd = path.LastIndexOf(Str.DSC);
            // addDS selects between the GetDirDS and GetDir results.
            if (dirInd > 0) return path.Substring(0, addDS ? dirInd + 1 : dirInd);
            else if (dirInd < 0 && path.EndsWith(Str.VS)) return addDS ? path + Str.DS : path; else return addDS ? Str.DS : Str.Empty;
        }

        public static String GetDirName(String path)
        {
            // Gives the name of the containing folder: "a/b/c.txt" becomes "a/b", then "b".
            return GetName(GetDir(path));
        }

        public static String TryDir(String maybeExists, String exists)
        {
            // Returns exists unchanged when maybeExists is not an existing directory; exists
            // itself is not checked.
            return Directory.Exists(maybeExists) ? maybeExists : exists;
        }

        /// <summary>
        /// Checks only if invalid characters are used in the path.
        /// </summary>
        /// <param name="path">Path to check..</param>
        public static bool IsPathValid(String path, bool silent = false)
        {
            // Null, empty or whitespace-only input is rejected before the character scan.
            if ((path?.Trim().Length ?? 0) == 0) return false;

            // The outer loop runs over the invalid characters, so the character reported is the
            // first one in GetInvalidPathChars order that the path contains, which is not always
            // the first bad character in the path.
            foreach (var i in Path.GetInvalidPathChars())
                foreach (var c in path)
                    if (c == i)
                    {
                        if (!silent) UI.Say(Translate.Trans.Get("Invalid character in path:") + ' ' + i + Str.NL + path, false, true, false);
                        return false;
                    }
            return true;
        }

        /// <summary>
        /// Checks only if invalid characters are used in the file name.
        /// </summary>
        /// <param name="fileName">File name to check..</param>
        public static bool IsNameValid(String fileName, bool silent = false)
        {
            if (Str.IsEmpty(fileName))return false; else if (fileName.Trim().Length == 0) return false;

            foreach (var i in Path.GetInvalidFileNameChars())
                    foreach (var c in fileName)
                    if (c == i)
                    {
                        if (!silent) UI.Say(Translate.Trans.Get("Invalid character in file name:") + ' ' + i + Str.NL + fileName, false, true, false);
                        return false;
                    }
            return true;
        }

        /// <summary>
        /// Checks only if invalid characters are used in the path.
        /// </summary>
        /// <param name="path">Path to check..</param>
        public static bool IsValid(String path, bool silent = false)
        {
            if (Str.IsEmpty(path)) return false; else if (path.Trim().Length == 0) return false;

            // The folder part is checked against the path character set and the name part against
            // the file-name character set. A path with no separator gives an empty folder, so only
            // its name is checked.
            String dir = GetDir(path), file = GetName(path);

            foreach (var i in Path.GetInvalidPathChars())
                foreach (var c in dir)
                    if (c == i)
                    {
                        if (!silent) UI.Say(Translate.Trans.Get("Invalid character in path:") + ' ' + i + Str.NL + dir, false, true, false);
                        return false;
                    }

            foreach (var i in Path.GetInvalidFileNameChars())
                foreach (var c in file)
                    if (c == i)
                    {
                        if (!silent) UI.Say(Translate.Trans.Get("Invalid character in file name:") + ' ' + i + Str.NL + file, false, true, false);
                        return false;
                    }
            return true;
        }

        public static bool IsSafe(string path)
        {
            // True when the path has three or fewer characters or its fourth character is not a
            // dot; IsNotSafe below returns the exact opposite.
            return path.Length <= 3 || path[3] != '.';
        }

        public static bool IsNotSafe(string path)
        {
            return path.Length > 3 && path[3] == '.';
        }

        public static bool IsHidden(string path)
        {
            // Any exception, such as one for an invalid path, is caught and gives false.
            try { return (new DirectoryInfo(path).Attributes & FileAttributes.Hidden) == FileAttributes.Hidden; } catch { return false; }
        }

        public static bool IsFile(string path)
        {
            // A missing path makes File.GetAttributes throw, so it counts as neither a file here
            // nor a folder in IsFolder.
            try { return (File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory; } catch { return false; }
        }

        public static bool IsFolder(string path)
        {
            try { return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory; } catch { return false; }
        }
        /// <summary>
        /// AppData, Desktop, ProgramFiles and System each end with Str.DS; Current has no suffix
        /// added.
        /// </summary>
        public static string AppData { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Str.DS; } }

        public static string Desktop { get { return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + Str.DS; } }

        public static string ProgramFiles { get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + Str.DS; } }
        public static string System { get { return Environment.GetFolderPath(Environment.SpecialFolder.System) + Str.DS; } }
        /// <summary>
        /// The first three characters of the System folder path, with no Str.DS added.
        /// </summary>
        public static string WinDrive { get { return Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 3); } }
        public static string Current { get { return Directory.GetCurrentDirectory(); } }

        public static IEnumerable<String> GetWordsInPath(String text)
        {
            StringBuilder word = new StringBuilder();
            // A space is appended so that the last word is also yielded when the loop reaches it.
            // Because the method uses yield, nothing runs until the result is enumerated.
            text = (text = text.Trim()) + ' ';
            int len = text.Length;

            // When the text starts with the directory separator, separators also split words. With
            // '/' as the separator, "/usr/lib x" yields "", "usr", "lib", "x": the leading
            // separator gives an empty first word, and any two adjacent delimiters give an empty
            // word between them.
            if (text.StartsWith(Path.DirectorySeparatorChar.ToString()))
            {
                char dsc = Path.DirectorySeparatorChar;
                for (int i = 0; i < len; ++i)
                    if (char.IsWhiteSpace(text[i]) || text[i] == dsc)
                    {
                        yield return word.ToString();
                        word = new StringBuilder();
                    }
                    else word.Append(text[i]);
            }
            else
            {
                for (int i = 0; i < len; ++i)
                    if (char.IsWhiteSpace(text[i]))
                    {
                        yield return word.ToString();
                        word = new StringBuilder();
                    }
                    else word.Append(text[i]);
            }
        }
    }
}
