/*
 * Classifies a path first by the text after its first three characters and then by the directory's
 * attributes. The constructor builds a fixed list of prefixes. The checks then run in order: a dot
 * at index 3, those prefixes, a '$' anywhere, a separator followed by a dot, and finally the
 * System and Hidden attribute bits read through a DirectoryInfo. GetPathType returns which rule
 * matched, while the boolean methods apply subsets of the same rules. The field P holds the
 * trimmed text of the latest call that reaches the prefix checks.
 */
using System.Collections.Generic;
using System.IO;
using PELRIMEX.Interface;

namespace PELRIMEX.IO
{
    public sealed class SysPath
    {
        /// <summary>
        /// Prefixes compared with Str.Case against the path text after index 3. The list is filled
        /// only in the constructor.
        /// </summary>
        private readonly List<string> StartWith;
        private readonly int StartWithCount;
        private string P;
        private const char Dot = '.';
        private const string Dollar = "$";
        private readonly string DSCDOT;

        public SysPath()
        {
            StartWith = new List<string>();
            DSCDOT = Path.DirectorySeparatorChar.ToString() + Dot;
            StartWith.Add("Windows");
            StartWith.Add("System");
            StartWith.Add("RECYCLE");
            StartWith.Add("Recovery");
            // The first three characters of each Paths value are cut so the values line up with
            // the trimmed path in the checks. If any of these lines throws, the catch skips the
            // rest of this block but keeps the entries already added.
            try
            {
                StartWith.Add(Paths.ApplicationData.Substring(3));
                StartWith.Add(Paths.AllUsersAppData.Substring(3));
                StartWith.Add(Paths.LocalAppData.Substring(3));
                StartWith.Add(Paths.ProgramFiles.Substring(3));
            }
            catch { }
            // Cached count used by every prefix loop.
            StartWithCount = StartWith.Count;
        }


        /// <summary>
        /// Paths of three characters or fewer return Normal without reading attributes. "C:\.git"
        /// has '.' at index 3 and gives StartsWithDot. "D:\$RECYCLE.BIN" trims to "$RECYCLE.BIN",
        /// which does not start with "RECYCLE" but contains '$', so it gives KnownSystem.
        /// "C:\Data\.cache" contains a separator followed by a dot and gives StartsWithDot.
        /// </summary>
        public PathType GetPathType(string p)
        {
            if (p.Length > 3)
            {
                if (p[3] == Dot)
                {
                    return PathType.StartsWithDot;
                }
                P = p.Substring(3);
                for (int i = 0; i < StartWithCount; i++)
                {
                    if (P.StartsWith(StartWith[i], Str.Case))
                    {
                        return PathType.KnownSystem;
                    }
                }
                if (P.Contains(Dollar))
                {
                    return PathType.KnownSystem;
                }
                if (P.Contains(DSCDOT))
                {
                    return PathType.StartsWithDot;
                }
                // Reached only when no text rule matched. System is tested before Hidden, so a
                // folder with both bits set is FlaggedSystem.
                FileAttributes attr = new DirectoryInfo(p).Attributes;
                if ((attr & FileAttributes.System) == FileAttributes.System)
                {
                    return PathType.FlaggedSystem;
                }
                else if ((attr & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return PathType.FlaggedHidden;
                }
            }
            return PathType.Normal;
        }

        /// <summary>
        /// Applies the rules in the same order as GetPathType but ignores the Hidden attribute. It
        /// returns true exactly where GetPathType would return StartsWithDot, KnownSystem or
        /// FlaggedSystem.
        /// </summary>
        public bool IsSystemPath(string p)
        {
            if (p.Length > 3)
            {
                if (p[3] == Dot)
                {
                    return true;
                }
                P = p.Substring(3);
                for (int i = 0; i < StartWithCount; i++)
                {
                    if (P.StartsWith(StartWith[i], Str.Case))
                    {
                        return true;
                    }
                }
                if (P.Contains(Dollar))
                {
                    return true;
                }
                if (P.Contains(DSCDOT))
                {
                    return true;
                }
                FileAttributes attr = new DirectoryInfo(p).Attributes;
                if ((attr & FileAttributes.System) == FileAttributes.System)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks only the dot at index 3 and the Hidden attribute. A dot after a later separator,
        /// a known prefix or a '$' does not make it true, so "C:\Data\.cache" is judged by its
        /// attributes alone.
        /// </summary>
        public bool IsHiddenPath(string p)
        {
            if (p.Length > 3)
            {
                if (p[3] == Dot)
                {
                    return true;
                }
                FileAttributes attr = new DirectoryInfo(p).Attributes;
                if ((attr & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever GetPathType would return anything other than Normal.
        /// </summary>
        public bool IsSystemPathOrHidden(string p)
        {
            if (p.Length > 3)
            {
                if (p[3] == Dot)
                {
                    return true;
                }

                P = p.Substring(3);
                for (int i = 0; i < StartWithCount; i++)
                {
                    if (P.StartsWith(StartWith[i], Str.Case))
                    {
                        return true;
                    }
                }
                if (P.Contains(Dollar))
                {
                    return true;
                }
                if (P.Contains(DSCDOT))
                {
                    return true;
                }

                FileAttributes attr = new DirectoryInfo(p).Attributes;
                if ((attr & FileAttributes.System) == FileAttributes.System)
                {
                    return true;
                }
                else if ((attr & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For any path exactly one of this method and the next returns true. Neither reads the
        /// disk.
        /// </summary>
        public bool PathStartsWithDot(string p)
        {
            return p.Length > 3 && p[3] == Dot;
        }

        public bool PathNotStartsWithDot(string p)
        {
            return p.Length <= 3 || p[3] != Dot;
        }
    }
}
