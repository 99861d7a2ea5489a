using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

namespace PELRIMEX
{
    /// <summary>
    /// Extensions of type string
    /// </summary>
    public static class Str
    {
        readonly public static char DSC = Path.DirectorySeparatorChar;
        readonly public static char ADSC = Path.AltDirectorySeparatorChar;
        readonly public static char VSC = Path.VolumeSeparatorChar;
        readonly public static char SPC = ' ';
        readonly public static char USC = '_';
        readonly public static char DASHC = '-';
        readonly public static char HASHC = '#';

        readonly public static string DS = DSC.ToString();
        readonly public static string ADS = ADSC.ToString();
        /// <summary>
        /// Two directory separators in a row, for example "\\" on Windows.
        /// </summary>
        readonly public static string DSS = DS + DS;

        /// <summary>
        /// This is the platform newline; WinNL and UnixNL stay fixed regardless of platform.
        /// </summary>
        readonly public static string NL = Environment.NewLine;
        readonly public static string NLL = NL + NL;
        readonly public static string NLLL = NLL + NL;

        readonly public static string WinNL = "\r\n";
        readonly public static string UnixNL = "\n";

        readonly public static string CR = "\r";

        readonly public static string VS = VSC.ToString();

        readonly public static string Empty = string.Empty;
        readonly public static string SP = " ";
        readonly public static string US = "_";
        readonly public static string DASH = "-";
        readonly public static string HASH = "#";
        readonly public static string Asterisk = "*";
        /// <summary>
        /// Ordinal, culture-independent comparison that ignores case. It is the default used by the
        /// shorter compare helpers.
        /// </summary>
        readonly public static StringComparison Case = StringComparison.OrdinalIgnoreCase;
        readonly public static StringSplitOptions RemEmpty = StringSplitOptions.RemoveEmptyEntries;
        readonly public static StringSplitOptions RemNone = StringSplitOptions.None;

        readonly public static string ArrowDown = "  🡓";

        /// <summary>
        /// The fallback separator that Split uses when no separators are given.
        /// </summary>
        readonly public static string[] SepSP = new string[] { SP };

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static string[] Split(string text, bool remEmpty, params string[] sep)
        {
            // A null or empty separator list splits on a single space via SepSP. A null text
            // throws NullReferenceException.
            return text.Split(sep == null ||
                              sep.Length == 0
                                ? SepSP
                                : sep,
                              remEmpty
                                ? RemEmpty
                                : RemNone);
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static string[] Split(string text, params string[] sep)
        {
            // The shorter overloads default to removing empty entries. "a,,b" split on "," gives
            // two entries here, and three when remEmpty is false.
            return Split(text, true, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static string[] Split(string text, out int count, bool remEmpty, params string[] sep)
        {
            // The separator fallback and options match the plain Split, so count always equals the
            // returned array length.
            string[] split = text.Split(sep == null ||
                                        sep.Length == 0
                                            ? SepSP
                                            : sep,
                                        remEmpty
                                            ? RemEmpty
                                            : RemNone);

            count = split.Length;
            return split;
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static string[] Split(string text, out int count, params string[] sep)
        {
            return Split(text, out count, true, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="countBiggerThan">Returns true if resulting count is bigger than</param>
        /// <param name="split">Splitted string[]</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns></returns>
        public static bool Split(string text, out string[] split, out int count, int countBiggerThan,
                                 bool remEmpty, params string[] sep)
        {
            // A negative threshold is reset to 1, so by default true means at least two entries.
            if (countBiggerThan < 0) countBiggerThan = 1;
            split = Split(text, out count, remEmpty, sep);
            // The comparison is strict: a threshold of 2 needs three or more entries.
            return count > countBiggerThan;
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="countBiggerThan">Returns true if resulting count is bigger than</param>
        /// <param name="split">Splitted string[]</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static bool Split(string text, out string[] split, out int count, int countBiggerThan, params string[] sep)
        {
            return Split(text, out split, out count, countBiggerThan, true, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted string[]</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static bool Split(string text, out string[] split, out int count,
                                 bool remEmpty, params string[] sep)
        {
            // The threshold is fixed at 1, so the bool means the text contained at least one
            // separator between two non-empty pieces.
            return Split(text, out split, out count, 1, remEmpty, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted string[]</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static bool Split(string text, out string[] split, out int count, params string[] sep)
        {
            return Split(text, out split, out count, 1, true, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted string[]</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted string[]</returns>
        public static bool Split(string text, out string[] split, params string[] sep)
        {
            return Split(text, out split, out _, 1, true, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, out int count, bool remEmpty, char[] trimChars,
                                             params string[] sep)
        {
            List<string> list = new List<string>();

            // A null or empty separator list returns an empty list with count 0. Unlike Split,
            // this method never falls back to splitting on a space.
            if (sep == null ||
                sep.Length == 0)
            {
                count = 0;
                return list;
            }

            // The SepSP fallback in this expression is never used, because the check above has
            // already returned.
            string[] split = text.Split(sep == null ||
                                        sep.Length == 0
                                            ? SepSP
                                            : sep,
                                        remEmpty
                                            ? RemEmpty
                                            : RemNone);

            // When no trimChars are given, entries are trimmed of whitespace. Otherwise only the
            // given characters are trimmed, and whitespace stays.
            if (trimChars == null ||
                trimChars.Length == 0)
            for (int i = 0, len = split.Length;
                     i < len;
                     i++)
            {
                string entry = split[i].Trim();

                // Entries that are empty after trimming are always dropped, even when remEmpty is
                // false. So remEmpty only affects what String.Split produces before trimming, and
                // "a, ,b" split on "," yields "a" and "b".
                if (entry != Empty) list.Add(entry);
            }
            else
            for (int i = 0, len = split.Length;
                     i < len;
                     i++)
            {
                string entry = split[i].Trim(trimChars);
                
                if (entry != Empty) list.Add(entry);
            }

            // count is the size of the filtered list, not the number of raw split pieces.
            count = list.Count;
            return list;
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, out int count, char[] trimChars,
                                             params string[] sep)
        {
            return SplitTrim(text, out count, true, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, out int count, bool remEmpty,
                                             params string[] sep)
        {
            return SplitTrim(text, out count, remEmpty, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, out int count, params string[] sep)
        {
            return SplitTrim(text, out count, true, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, bool remEmpty, char[] trimChars,
                                             params string[] sep)
        {
            return SplitTrim(text, out int _, remEmpty, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, char[] trimChars,
                                             params string[] sep)
        {
            return SplitTrim(text, out int _, true, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, bool remEmpty,
                                             params string[] sep)
        {
            return SplitTrim(text, out int _, remEmpty, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="sep">Separators</param>
        /// <returns>Splitted List<string></returns>
        public static List<string> SplitTrim(string text, params string[] sep)
        {
            return SplitTrim(text, out int _, true, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="countBiggerThan">Returns true if resulting count is bigger than</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count, int countBiggerThan,
                                     bool remEmpty, char[] trimChars, params string[] sep)
        {
            // A negative threshold is reset to 1, the same default the shorter overloads pass.
            // With 1, the result is true only when at least two entries survive.
            if (countBiggerThan < 0) countBiggerThan = 1;
            split = SplitTrim(text, out count, remEmpty, trimChars, sep);
            return count > countBiggerThan;
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="countBiggerThan">Returns true if resulting count is bigger than</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count, int countBiggerThan,
                                     char[] trimChars, params string[] sep)
        {
            return SplitTrim(text, out split, out count, countBiggerThan, true, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="countBiggerThan">Returns true if resulting count is bigger than</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count, int countBiggerThan,
                                     bool remEmpty, params string[] sep)
        {
            return SplitTrim(text, out split, out count, countBiggerThan, remEmpty, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="countBiggerThan">Returns true if resulting count is bigger than</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count, int countBiggerThan,
                                     params string[] sep)
        {
            return SplitTrim(text, out split, out count, countBiggerThan, true, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count,
                                     bool remEmpty, char[] trimChars, params string[] sep)
        {
            return SplitTrim(text, out split, out count, 1, remEmpty, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count,
                                     char[] trimChars, params string[] sep)
        {
            return SplitTrim(text, out split, out count, 1, true, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count,
                                     bool remEmpty, params string[] sep)
        {
            return SplitTrim(text, out split, out count, 1, remEmpty, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="count">Number of entries in array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split, out int count,
                                     params string[] sep)
        {
            return SplitTrim(text, out split, out count, 1, true, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split,
                                     bool remEmpty, char[] trimChars, params string[] sep)
        {
            return SplitTrim(text, out split, out _, 1, remEmpty, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="trimChars">Chars to be trimmed from every entry</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split,
                                     char[] trimChars, params string[] sep)
        {
            return SplitTrim(text, out split, out _, 1, true, trimChars, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="remEmpty">Don't keep the empty entries</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split,
                                     bool remEmpty, params string[] sep)
        {
            return SplitTrim(text, out split, out _, 1, remEmpty, null, sep);
        }

        /// <summary>
        /// Splits the text into an array using specified separator and trims every entry.
        /// </summary>
        /// <param name="text">Text to split</param>
        /// <param name="split">Splitted array</param>
        /// <param name="sep">Separators</param>
        /// <returns>Returns true if resulting count is bigger than</returns>
        public static bool SplitTrim(string text, out List<string> split,
                                     params string[] sep)
        {
            return SplitTrim(text, out split, out _, 1, true, null, sep);
        }

        /// <summary>
        /// Determines whether this string instance starts with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might begin with the specified strings.</param>
        /// <param name="ignoreCase">Ignores the case when comparing.</param>
        /// <param name="start">Substrings to compare.</param>
        /// <returns>True if the beginning of this string instance matches in any of the strings.</returns>
        public static bool StartsWith(string text, bool ignoreCase, params string[] start)
        {
            // The candidates are tried in order and the first match wins. An empty candidate list
            // returns false. A null candidate makes String.StartsWith throw, and an empty
            // candidate always matches.
            for (int i = 0, len = start.Length;
                     i < len;
                     i++)
            {
                if (ignoreCase)
                {
                    // Case uses OrdinalIgnoreCase, so matching is not culture-sensitive. The
                    // case-sensitive branch uses the current culture.
                    if (text.StartsWith(start[i], Case))
                    return true;
                }
                else
                {
                    if (text.StartsWith(start[i]))
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether this string instance starts with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might begin with the specified strings.</param>
        /// <param name="start">Substrings to compare.</param>
        /// <returns>True if the beginning of this string instance matches in any of the strings.</returns>
        public static bool StartsWith(string text, params string[] start)
        {
            // The overloads without a flag ignore case, so StartsWith("Abc", "a") is true.
            return StartsWith(text, true, start);
        }

        /// <summary>
        /// Determines whether all of the specified characters are found inside this string instance and at least 2 charactes away from start and end of the text.
        /// </summary>
        /// <param name="text">String that might have those characters inside.</param>
        /// <param name="got">Characters to look for.</param>
        /// <returns>True if all those characters are found inside this string instance and at least 2 charactes away from start and end of the text.</returns>
        public static bool GotInside(string text, params char[] got)
        {
            // A null set of characters returns false. An empty set skips the loop and returns
            // true.
            if (got == null) return false;

            // len is the last index, not the length. A character passes only when its first
            // occurrence is at index 1 or later and is not the final character. For "a.b" and '.',
            // pos is 1 and len is 2, so the check passes. For ".ab" or "ab.", it fails.
            int   i = 0,
                pos,
                len = text.Length - 1;

            for (int glen = got.Length;
                     i < glen;
                     i++)
            {
                // Only the first occurrence of each character is tested. In ".a.b" the '.' is
                // found at 0, so the result is false even though a later '.' is inside.
                pos = text.IndexOf(got[i]);

                if (pos < 1 || pos == len) return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether this string instance ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might end with the specified strings.</param>
        /// <param name="ignoreCase">Ignores the case when comparing.</param>
        /// <param name="end">Substrings to compare.</param>
        /// <returns>True if the ending of this string instance matches in any of the strings.</returns>
        public static bool EndsWith(string text, bool ignoreCase, params string[] end)
        {
            // This mirrors StartsWith: the first match returns, an empty list returns false, and
            // an empty candidate always matches.
            for (int i = 0, len = end.Length;
                     i < len;
                     i++)
            {
                if (ignoreCase)
                {
                    if (text.EndsWith(end[i], Case))
                    return true;
                }
                else
                {
                    if (text.EndsWith(end[i]))
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether this string instance does not ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might not end with the specified strings.</param>
        /// <param name="ignoreCase">Ignores the case when comparing.</param>
        /// <param name="end">Substrings to compare.</param>
        /// <returns>True if the ending of this string instance does not matches in any of the strings.</returns>
        public static bool NotEndsWith(string text, bool ignoreCase, params string[] end)
        {
            return !EndsWith(text, ignoreCase, end);
        }

        /// <summary>
        /// Determines whether this string instance ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might end with the specified strings.</param>
        /// <param name="end">Substrings to compare.</param>
        /// <returns>True if the ending of this string instance matches in any of the strings.</returns>
        public static bool EndsWith(string text, params string[] end)
        {
            // Case-insensitive by default, as with StartsWith.
            return EndsWith(text, true, end);
        }

        /// <summary>
        /// Determines whether this string instance does not end with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might not end with the specified strings.</param>
        /// <param name="end">Substrings to compare.</param>
        /// <returns>True if the ending of this string instance does not match in any of the strings.</returns>
        public static bool NotEndsWith(string text, params string[] end)
        {
            return !EndsWith(text, true, end);
        }

        /// <summary>
        /// Determines whether this string instance starts and ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might start and end with the specified strings.</param>
        /// <param name="ignoreCase">Ignores the case when comparing.</param>
        /// <param name="start">Substring to compare.</param>
        /// <param name="end">Substring to compare.</param>
        /// <returns>True if this string instance starts and ends match with the specified strings.</returns>
        public static bool StartsAndEndsWith(string text, bool ignoreCase, string start, string end)
        {
            // Both conditions must hold, and they are checked independently, so with start "ab"
            // and end "b" the text "ab" passes.
            return StartsWith(text, ignoreCase, start) &&
                   EndsWith(text, ignoreCase, end);
        }

        /// <summary>
        /// Determines whether this string instance starts and ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might start and end with the specified strings.</param>
        /// <param name="start">Substring to compare.</param>
        /// <param name="end">Substring to compare.</param>
        /// <returns>True if this string instance starts and ends match with the specified strings.</returns>
        public static bool StartsAndEndsWith(string text, string start, string end)
        {
            return StartsWith(text, true, start) &&
                   EndsWith(text, true, end);
        }

        /// <summary>
        /// Determines whether this string instance starts or ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might start or end with the specified strings.</param>
        /// <param name="ignoreCase">Ignores the case when comparing.</param>
        /// <param name="arr">Substrings to compare.</param>
        /// <returns>True if the start or ending of this string instance match in any of the strings.</returns>
        public static bool StartsOrEndsWith(string text, bool ignoreCase, params string[] arr)
        {
            // Each candidate is tested at both ends, so "x" matches "xa" and "ax" alike.
            return StartsWith(text, ignoreCase, arr) ||
                   EndsWith(text, ignoreCase, arr);
        }

        /// <summary>
        /// Determines whether this string instance starts or ends with any of the specified substrings.
        /// </summary>
        /// <param name="text">String that might start or end with the specified strings.</param>
        /// <param name="arr">Substrings to compare.</param>
        /// <returns>True if the start or ending of this string instance match in any of the strings.</returns>
        public static bool StartsOrEndsWith(string text, params string[] arr)
        {
            return StartsWith(text, true, arr) ||
                   EndsWith(text, true, arr);
        }

        /// <summary>
        /// Returns a new string in which the substrings is replaced with a specified string.
        /// </summary>
        /// <param name="text">String that the substrings is going to be replaced with a specified string.</param>
        /// <param name="newText">String will replace the substrings.</param>
        /// <param name="toReplace">Substrings to be replaced.</param>
        /// <returns>A string that is equvalent to the original string with substrings replaced with the specified string.</returns>
        public static string Replace(string text, string newText, params string[] toReplace)
        {
            // Replacements are applied one after another, so a later pattern can match text
            // produced by an earlier one. Replace("ab", "x", "a", "xb") gives "xb" after the first
            // step and "x" after the second.
            string newT = text;  

            for (int i = 0, len = toReplace.Length;
                     i < len;
                     i++)
            {
                // String.Replace throws when a pattern is null or empty.
                newT = newT.Replace(toReplace[i], newText);
            }

            return newT;
        }

        /// <summary>
        /// Returns a new string in which the chars is replaced with a specified char.
        /// </summary>
        /// <param name="text">String that the chars is going to be replaced with a specified char.</param>
        /// <param name="newChar">Char will replace the chars.</param>
        /// <param name="toReplace">Chars to be replaced.</param>
        /// <returns>A string that is equvalent to the original string with chars replaced with the specified char.</returns>
        public static string Replace(string text, char newChar, params char[] toReplace)
        {
            // Character replacements chain in order as well: Replace("ab", 'b', 'a', 'b') turns
            // "ab" into "bb".
            string newT = text;  

            for (int i = 0, len = toReplace.Length;
                     i < len;
                     i++)
            {
                newT = newT.Replace(toReplace[i], newChar);
            }

            return newT;
        }

        /// <summary>
        /// Remove all substrings in a string.
        /// </summary>
        /// <param name="text">String that the substrings is going to be removed.</param>
        /// <param name="toRemove">Substrings to be removed.</param>
        /// <returns>A string that is equvalent to the original string with substrings removed.</returns>
        public static string Remove(string text, params string[] toRemove)
        {
            string newT = text;

            for (int i = 0, len = toRemove.Length;
                     i < len;
                     i++)
            {
                // Removals run in array order, so removing "ab" then "c" from "acb" leaves "ab",
                // because the second removal creates a new match that is not revisited.
                newT = newT.Replace(toRemove[i], Empty);
            }

            return newT;
        }

        /// <summary>
        /// Remove all the characters in a string.
        /// </summary>
        /// <param name="text">String that the characters is going to be removed.</param>
        /// <param name="toRemove">Characters to be removed.</param>
        /// <returns>A string that is equvalent to the original string with characters removed.</returns>
        public static string Remove(string text, params char[] toRemove)
        {
            // This does a linear scan of toRemove for every character of text, so the cost is text
            // length times removal count.
            bool RemChar(char e)
            {
                for (int i = 0, len = toRemove.Length;
                         i < len;
                         i++)
                {
                    if (e == toRemove[i])
                    return true;
                }

                return false;
            };

            StringBuilder sb = new StringBuilder();

            for (int i = 0, len = text.Length;
                     i < len;
                     i++)
            {
                // Characters are copied in order, and only those not in toRemove are kept.
                if (!RemChar(text[i])) sb.Append(text[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Concatenate multiple strings into a new one.
        /// </summary>
        /// <param name="toJoin">Strings to be joined into a new one.</param>
        /// <returns>A newly created string that is the concatenation of all strings.</returns>
        public static string Join(params string[] toJoin)
        {
            int len = toJoin.Length;

            // An empty array returns Empty and a single item is returned as is without copying.
            // Null items append nothing.
            switch (len)
            {
                case 0:
                    return Empty;
                
                case 1:
                    return toJoin[0];

                default:
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0;
                             i < len;
                             i++)
                    {
                        sb.Append(toJoin[i]);
                    }

                    return sb.ToString();
            }
        }

        /// <summary>
        /// Concatenate multiple strings into a new one.
        /// </summary>
        /// <param name="toJoin">Strings to be joined into a new one.</param>
        /// <param name="len">Number of strings in toJoin array to be joined.</param>
        /// <returns>A newly created string that is the concatenation of all strings.</returns>
        public static string Join(string[] toJoin, int len)
        {
            // len is taken as given, not checked against the array. A negative len falls to the
            // default branch, where the loop never runs, so it returns an empty string. A len
            // larger than the array throws IndexOutOfRangeException.
            switch (len)
            {
                case 0:
                    return Empty;
                
                case 1:
                    return toJoin[0];

                default:
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0;
                             i < len;
                             i++)
                    {
                        sb.Append(toJoin[i]);
                    }

                    return sb.ToString();
            }
        }

        /// <summary>
        /// Concatenate multiple strings and on extra one into a new one.
        /// </summary>
        /// <param name="toJoin">Strings to be joined into a new one.</param>
        /// <param name="oneExtra">One extra string that will be appended at the end.</param>
        /// <param name="len">Number of strings in toJoin array to be joined.</param>
        /// <returns>A newly created string that is the concatenation of all strings.</returns>
        public static string Join(string[] toJoin, string oneExtra, int len)
        {
            // When len is zero or less, oneExtra is returned as is, so a null oneExtra gives null.
            switch (len)
            {
                case > 0:
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0;
                             i < len;
                             i++)
                    {
                        sb.Append(toJoin[i]);
                    }

                    // oneExtra is compared by value with Empty, so both "" and null append
                    // nothing.
                    if (oneExtra != Empty) sb.Append(oneExtra);

                    return sb.ToString();
                
                default:
                    return oneExtra;
            }
        }

        /// <summary>
        /// Concatenate multiple strings and two extra ones into a new one.
        /// </summary>
        /// <param name="toJoin">Strings to be joined into a new one.</param>
        /// <param name="firstExtra">First extra string that will be appended at the end.</param>
        /// <param name="secondExtra">Second extra string that will be appended at the end.</param>
        /// <param name="len">Number of strings in toJoin array to be joined.</param>
        /// <returns>A newly created string that is the concatenation of all strings.</returns>
        public static string Join(string[] toJoin, string firstExtra, string secondExtra, int len)
        {
            // When len is zero or less, the two extras are joined through Join(params). If both
            // are null, the two-item branch there gives Empty.
            switch (len)
            {
                case > 0:
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0;
                             i < len;
                             i++)
                    {
                        sb.Append(toJoin[i]);
                    }

                    // Each extra that is not empty is appended.
                    if (firstExtra != Empty) sb.Append(firstExtra);
                    if (secondExtra != Empty) sb.Append(secondExtra);

                    return sb.ToString();
                
                default:
                    return Join(firstExtra, secondExtra);
            }
        }
        
        /// <summary>
        /// Concatenate multiple strings into a new one and insert a separator between each one.
        /// </summary>
        /// <param name="separator">Separator to be inserted in between strings.</param>
        /// <param name="toJoin">Strings to be joined into a new one.</param>
        /// <returns>A newly created string that is the concatenation of all strings.</returns>
        public static string Join(string separator, string[] toJoin)
        {
            // No separator is added before the first item or after the last. For example "," with
            // { "a", "b", "c" } gives "a,b,c".
            int len = toJoin.Length;
            
            switch (len)
            {
                case 0:
                    return Empty;
                
                case 1:
                    return toJoin[0];

                default:
                    StringBuilder sb = new StringBuilder();

                    // The first item is appended before the loop so that the separator goes only
                    // between items.
                    sb.Append(toJoin[0]);

                    for (int i = 1;
                             i < len;
                             i++)
                    {
                        sb.Append(separator);
                        sb.Append(toJoin[i]);
                    }

                    return sb.ToString();
            }
        }

        /// <summary>
        /// Concatenate multiple strings into a new one and insert a separator between each one.
        /// </summary>
        /// <param name="separator">Separator to be inserted in between strings.</param>
        /// <param name="toJoin">Strings to be joined into a new one.</param>
        /// <param name="len">Number of strings in toJoin array to be joined.</param>
        /// <returns>A newly created string that is the concatenation of all strings.</returns>
        public static string Join(string separator, string[] toJoin, int len)
        {
            // len limits how many leading items are joined. The same zero and one shortcuts apply,
            // and a len above the array length throws.
            switch (len)
            {
                case 0:
                    return Empty;

                case 1:
                    return toJoin[0];

                default:
                    StringBuilder sb = new StringBuilder();

                    sb.Append(toJoin[0]);

                    for (int i = 1;
                             i < len;
                             i++)
                    {
                        sb.Append(separator);
                        sb.Append(toJoin[i]);
                    }

                    return sb.ToString();
            }
        }

        /// <summary>
        /// Concatenate multiple strings into StringBuilder.
        /// </summary>
        /// <param name="sb">StringBuilder.</param>
        /// <param name="toJoin">Strings to be joined into StringBuilder</param>
        public static void Join(StringBuilder sb, string[] toJoin)
        {
            // Appends into the caller's builder without clearing it first.
            for (int i = 0, len = toJoin.Length;
                     i < len;
                     i++)
            {
                sb.Append(toJoin[i]);
            }
        }

        /// <summary>
        /// Concatenate multiple strings into StringBuilder.
        /// </summary>
        /// <param name="sb">StringBuilder.</param>
        /// <param name="toJoin">Strings to be joined into StringBuilder</param>
        /// <param name="len">Number of strings in toJoin array to be joined.</param>
        public static void Join(StringBuilder sb, string[] toJoin, int len)
        {
            // len must not exceed the array length. A zero or negative len appends nothing.
            for (int i = 0;
                     i < len;
                     i++)
            {
                sb.Append(toJoin[i]);
            }
        }

        /// <summary>
        /// Copies the first entries of an array into a new one.
        /// </summary>
        /// <param name="arr">Source array</param>
        /// <param name="last">Number of entries to copy</param>
        /// <returns>Array of the first 'last' strings</returns>
        public static string[] GetRange(string[] arr, int last)
        {
            // The copy is shallow: the strings are shared with arr. A negative last throws
            // OverflowException, and a last beyond arr throws IndexOutOfRangeException.
            string[] to = new string[last];

            for (int i = 0; i < last; i++)
            {
                to[i] = arr[i];
            }

            return to;
        }

        /// <summary>
        /// Gets the first line in a text.
        /// </summary>
        /// <param name="text">Source text</param>
        /// <returns>First line in a text or Empty</returns>
        public static string GetFirstLine(string text)
        {
            // The split is on Environment.NewLine, which is "\r\n" on Windows. So text that uses
            // only "\n" comes back whole, as its own first line.
            int pos = IsEmpty(text) ? -1 : text.IndexOf(NL);

            // Null and empty both give Empty. Text that starts with a newline gives Empty as well.
            if (!IsEmpty(text)) return pos > -1
                                        ? text.Substring(0, pos)
                                        : text;

            return Empty;
        }
        
        /// <summary>
        /// Gets the first line in a text.
        /// </summary>
        /// <param name="text">Source text</param>
        /// <param name="firstLine">Out first line in a text or Empty</param>
        /// <returns>First line in a text or Empty</returns>
        public static bool GetFirstLine(string text, out string firstLine)
        {
            // Returns true only when the first line has text. firstLine is assigned in every case.
            return NotEmpty(firstLine = GetFirstLine(text));
        }
        
        /// <summary>
        /// If path doesn't end with Dir Separator extend it and return it.
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>Path's end extended with Dir Separator if need be</returns>
        public static string AddDS(string path)
        {
            // Only DS is checked. A path ending in ADS still gets DS appended, so "c:/" becomes
            // "c:/\".
            return path.EndsWith(DS, Case)
                        ? path
                        : path + DS;
        }

        /// <summary>
        /// If path doesn't end with Dir Separator extend it.
        /// </summary>
        /// <param name="path">Path to check</param>
        public static void AddDS(ref string path)
        {
            path = path.EndsWith(DS, Case)
                        ? path
                        : path + DS;
        }

        /// <summary>
        /// If path doesn't end with Alt Dir Separator extend it and return it.
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>Path's end extended with Alt Dir Separator if need be</returns>
        public static string AddADS(string path)
        {
            // Only ADS is checked, so "c:\" becomes "c:\/".
            return path.EndsWith(ADS, Case)
                        ? path
                        : path + ADS;
        }

        /// <summary>
        /// If path doesn't end with Alt Dir Separator extend it.
        /// </summary>
        /// <param name="path">Path to check</param>
        public static void AddADS(ref string path)
        {
            path = path.EndsWith(ADS, Case)
                        ? path
                        : path + ADS;
        }
        
        /// <summary>
        /// Converts string from UTF8.
        /// </summary>
        /// <param name="text">UTF8 encoded text</param>
        /// <returns>Converted result</returns>
        public static string FromBytes(byte[] text)
        {
            // Invalid UTF-8 sequences are replaced with U+FFFD rather than throwing.
            return Encoding.UTF8.GetString(text);
        }

        /// <summary>
        /// Converts string from the specified encoding.
        /// </summary>
        /// <param name="text">Encoded text</param>
        /// <param name="enc">Encoding format</param>
        /// <returns>Converted result</returns>
        public static string FromBytes(byte[] text, Encoding enc)
        {
            return enc.GetString(text);
        }
        
        /// <summary>
        /// Converts string using UTF8.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text)
        {
            // A null text encodes as an empty string, so the result is an empty array and never
            // null. This holds for every ToBytes overload.
            return Encoding.UTF8.GetBytes(text ?? Empty);
        }

        /// <summary>
        /// Converts string using the specified encoding.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="enc">Encoding format</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, Encoding enc)
        {
            return enc.GetBytes(text ?? Empty);
        }

        /// <summary>
        /// Converts string using UTF8.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="len">Length of bytes</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, out int len)
        {
            byte[] txt = Encoding.UTF8.GetBytes(text ?? Empty);
            len = txt.Length;
            return txt;
        }

        /// <summary>
        /// Converts string using UTF8.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="len">Length of bytes</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, out ushort len)
        {
            byte[] txt = Encoding.UTF8.GetBytes(text ?? Empty);
            // The cast keeps only the low 16 bits in an unchecked context, so a 70,000-byte result
            // reports len as 4464. The overload with sizeExceeded reports this case explicitly.
            len = (ushort)txt.Length;
            return txt;
        }
        
        /// <summary>
        /// Converts string using UTF8.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="len">Out length of bytes in case of success</param>
        /// <param name="sizeExceeded">True if size is exceding 65,535 (ushort) in which case len will be 0</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, out ushort len, out bool sizeExceeded)
        {
            byte[] txt = Encoding.UTF8.GetBytes(text ?? Empty);
            int    txtLen = txt.Length;
            // When the limit is exceeded, len is forced to 0 rather than wrapped, and the full
            // byte array is still returned, so callers must check sizeExceeded before trusting
            // len.
            sizeExceeded = txtLen > ushort.MaxValue;
            len = (ushort)(sizeExceeded ? 0 : txtLen);
            return txt;
        }

        /// <summary>
        /// Converts string using UTF8.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="len">Length of bytes</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, out byte len)
        {
            byte[] txt = Encoding.UTF8.GetBytes(text ?? Empty);
            // The cast keeps only the low 8 bits in an unchecked context, so 300 bytes report len
            // as 44. The overload with sizeExceeded flags anything above 255.
            len = (byte)txt.Length;
            return txt;
        }

        /// <summary>
        /// Converts string using UTF8.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="len">Out length of bytes in case of success</param>
        /// <param name="sizeExceeded">True if size is exceding 255 (byte) in which case len will be 0</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, out byte len, out bool sizeExceeded)
        {
            byte[] txt = Encoding.UTF8.GetBytes(text ?? Empty);
            int    txtLen = txt.Length;
            // When the limit is exceeded, len is 0 while the returned array still holds every
            // byte.
            sizeExceeded = txtLen > byte.MaxValue;
            len = (byte)(sizeExceeded ? 0 : txtLen);
            return txt;
        }

        /// <summary>
        /// Converts string using the specified encoding.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="enc">Encoding format</param>
        /// <param name="len">Length of bytes</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, Encoding enc, out int len)
        {
            byte[] txt = enc.GetBytes(text ?? Empty);
            len = txt.Length;
            return txt;
        }

        /// <summary>
        /// Converts string using the specified encoding.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="enc">Encoding format</param>
        /// <param name="len">Length of bytes</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, Encoding enc, out ushort len)
        {
            byte[] txt = enc.GetBytes(text ?? Empty);
            // This has the same 16-bit truncation as the UTF-8 overload, and the byte count
            // depends on enc. UTF-16, for example, uses two bytes per BMP character.
            len = (ushort)txt.Length;
            return txt;
        }

        /// <summary>
        /// Converts string using the specified encoding.
        /// </summary>
        /// <param name="text">Text to convert</param>
        /// <param name="enc">Encoding format</param>
        /// <param name="len">Length of bytes</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBytes(string text, Encoding enc, out byte len)
        {
            byte[] txt = enc.GetBytes(text ?? Empty);
            // This has the same 8-bit truncation as the UTF-8 byte overload, applied to the byte
            // count of the given encoding.
            len = (byte)txt.Length;
            return txt;
        }

        /// <summary>
        /// Converts hexadecimal string to byte array.
        /// </summary>
        /// <param name="hexText">Hex encoded text</param>
        /// <returns>Converted result</returns>
        public static byte[] HexToBytes(string hexText)
        {
            // Dashes are removed first so that the dashed output of HexFromBytes(data, true)
            // round-trips. For example "0A-FF" becomes "0AFF" and then { 0x0A, 0xFF }.
            if (hexText.Contains("-")) hexText = hexText.Replace("-", Empty);

            // Two hex digits make one byte, so the count is floored. With an odd length the last
            // digit is never read: "ABC" yields one byte from "AB".
            int len = hexText.Length / 2;
            byte[] bytes = new byte[len];

            for (int i = 0;
                     i < len;
                     i++)
            {
                // Convert.ToByte with base 16 accepts upper and lower case digits. Any pair that
                // is not hex throws FormatException.
                bytes[i] = Convert.ToByte(hexText.Substring(i * 2, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Converts byte array to hexadecjimal string.
        /// </summary>
        /// <param name="data">Data in byte[] format to be converted to hex string</param>
        /// <param name="withDashes">Formatted as 00-00-00-00 (like GUID) or 00000000</param>
        /// <returns>Converted result</returns>
        public static string HexFromBytes(byte[] data, bool withDashes = false)
        {
            // BitConverter.ToString always writes upper-case pairs separated by dashes, for
            // example "0A-FF". The no-dash form only strips those dashes, giving "0AFF".
            return withDashes
                    ? BitConverter.ToString(data)
                    : BitConverter.ToString(data).Replace("-", Empty);
        }

        /// <summary>
        /// Converts base64 string to byte array.
        /// </summary>
        /// <param name="text">Base64 encoded text</param>
        /// <returns>Converted result</returns>
        public static byte[] ToBase64(string text)
        {
            // Converts from base64 to bytes despite the name. Invalid base64 throws
            // FormatException.
            return Convert.FromBase64String(text);
        }

        /// <summary>
        /// Converts byte array to base64 string.
        /// </summary>
        /// <param name="base64">Data in byte[] format to be converted to base64 string</param>
        /// <returns>Converted result</returns>
        public static string FromBase64(byte[] base64)
        {
            // Produces the base64 text for the given bytes, so ToBase64(FromBase64(x)) returns x.
            return Convert.ToBase64String(base64);
        }

        /// <summary>
        /// Converts string to UTF8 and encrypts it using method from PELRIMEX.Data.EncryptText().
        /// When decrypting the key has to be identical to the key used for encryption.
        /// </summary>
        /// <param name="text">Text to be encrypted</param>
        /// <param name="key">Password used in encryption</param>
        /// <returns>Encrypted string in form of byte[]</returns>
        public static byte[] Encrypt(string text, byte[] key = null)
        {
            // Null text is encrypted as an empty string. key is passed on unchanged, null
            // included, so Data.EncryptText decides the default.
            return Data.EncryptText(ToBytes(text ?? Empty), key);
        }

        /// <summary>
        /// Converts byte[] to string and decrypts it using method from PELRIMEX.Data.DecryptText().
        /// The key has to be identical from the one used in PELRIMEX.Data.EncryptText.
        /// </summary>
        /// <param name="UTF8">Byte array containing text to be decrypted</param>
        /// <param name="key">Password used in decryption (identical to the key used for encryption)</param>
        /// <returns>Decrypted text</returns>
        public static string Decrypt(byte[] UTF8, byte[] key = null)
        {
            // The decrypted bytes are read as UTF-8, matching Encrypt, which converts through
            // ToBytes.
            return FromBytes(Data.DecryptText(UTF8, key));
        }

        /// <summary>
        /// Checks if a string is null or empty.
        /// </summary>
        /// <param name="text">String to check.</param>
        /// <returns>True if string is null or empty.</returns>
        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Returns first non null and non empty string.
        /// </summary>
        /// <param name="maybeEmpty">String that could be empty or null.</param>
        /// <param name="nonEmpty">Replacement string that will be used if first is null or empty.</param>
        /// <returns>First non empty and non null string.</returns>
        public static string Try(string maybeEmpty, string nonEmpty)
        {
            // Only null or empty counts as missing; whitespace-only text is kept.
            return IsEmpty(maybeEmpty) ? nonEmpty : maybeEmpty;
        }

        /// <summary>
        /// Checks if a string is not empty or null.
        /// </summary>
        /// <param name="text">String to check.</param>
        /// <returns>True if string is not null or empty.</returns>
        public static bool NotEmpty(string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Checks two strings for equal value.
        /// </summary>
        /// <param name="a">First string to compare.</param>
        /// <param name="b">Second string to compare.</param>
        /// <param name="caseSensitive">Respect case when comparing.</param>
        /// <returns>True if two strings are equal.</returns>
        public static bool Equal(string a, string b, bool caseSensitive = false)
        {
            // Case-sensitive comparison uses the string == operator, which is ordinal. Otherwise
            // OrdinalIgnoreCase is used. Two nulls compare equal in both modes.
            return caseSensitive
                        ? a == b
                        : string.Equals(a, b, Case);
        }

        /// <summary>
        /// Checks two strings for nonequal value.
        /// </summary>
        /// <param name="a">First string to compare.</param>
        /// <param name="b">Second string to compare.</param>
        /// <param name="caseSensitive">Respect case when comparing.</param>
        /// <returns>True if two strings are nonequal.</returns>
        public static bool NotEqual(string a, string b, bool caseSensitive = false)
        {
            return !Equal(a, b, caseSensitive);
        }

        /// <summary>
        /// Checks two strings for equal value but skips the value if one is null or empty.
        /// </summary>
        /// <param name="a">First string to compare.</param>
        /// <param name="b">Second string to compare.</param>
        /// <param name="caseSensitive">Respect case when comparing.</param>
        /// <returns>True if two strings are equal and not null or empty.</returns>
        public static bool NonEmptyEqual(string a, string b, bool caseSensitive = false)
        {
            // Any null or empty input returns false, so two empty strings are not treated as equal
            // here.
            if (IsEmpty(a) ||
                IsEmpty(b))
                return false;
            
            return Equal(a, b, caseSensitive);
        }

        /// <summary>
        /// Checks two strings for nonequal value but skips the value if one is null or empty.
        /// </summary>
        /// <param name="a">First string to compare.</param>
        /// <param name="b">Second string to compare.</param>
        /// <param name="caseSensitive">Respect case when comparing.</param>
        /// <returns>True if two strings are nonequal or one is null or empty.</returns>
        public static bool NonEmptyNotEqual(string a, string b, bool caseSensitive = false)
        {
            // Returns true whenever either side is null or empty, even if both are.
            return !NonEmptyEqual(a, b, caseSensitive);
        }

        /// <summary>
        /// Checks two strings for equal value but skips the value if one is null or empty using specified case comparison.
        /// </summary>
        /// <param name="a">First string to compare.</param>
        /// <param name="b">Second string to compare.</param>
        /// <param name="sc">Case comparison (sensitivity).</param>
        /// <returns>True if two strings are equal and not null or empty.</returns>
        public static bool NonEmptyEqual(string a, string b, StringComparison sc)
        {
            // Same empty rule as above, but the caller chooses the comparison, culture modes
            // included.
            if (IsEmpty(a) ||
                IsEmpty(b))
                return false;
            
            return string.Equals(a, b, sc);
        }

        /// <summary>
        /// Checks two strings for nonequal value but skips the value if one is null or empty using specified case comparison.
        /// </summary>
        /// <param name="a">First string to compare.</param>
        /// <param name="b">Second string to compare.</param>
        /// <param name="sc">Case comparison (sensitivity).</param>
        /// <returns>True if two strings are nonequal or one is null or empty.</returns>
        public static bool NonEmptyNotEqual(string a, string b, StringComparison sc)
        {
            // True when either side is empty or the strings differ under sc.
            return !NonEmptyEqual(a, b, sc);
        }

        /// <summary>
        /// Retrieves every word from a text.
        /// </summary>
        /// <param name="text">Text to retrieve words from.</param>
        /// <param name="lettersOnly">Every non-letter acts as separator.</param>
        /// <returns>IEnumerable<string> containing every word from a text.</returns>
        public static IEnumerable<string> GetWords(string text, bool lettersOnly)
        {
            // This is an iterator, so nothing runs until enumeration starts. A null text throws on
            // the first MoveNext, not at the call.
            StringBuilder word = new StringBuilder();
            
            // A single space is appended after trimming so that the final word is flushed by the
            // separator branch. Without it, the last word would never be yielded.
            text = text.Trim() + " ";
            int len = text.Length;
            
            if (lettersOnly)
            for (int i = 0; i < len; i++)
            {
                if (char.IsLetter(text[i]))
                word.Append(text[i]);
                else
                {
                    // Each non-letter flushes the current buffer, so adjacent separators yield
                    // empty strings. For example "a, b" yields "a", "", "b", "".
                    yield return word.ToString();
                    word = new StringBuilder();
                }
            }
            else
            for (int i = 0; i < len; i++)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    // Only whitespace splits here, so punctuation stays part of the word.
                    // Consecutive spaces inside the text yield empty entries.
                    yield return word.ToString();
                    word = new StringBuilder();
                }
                else word.Append(text[i]);
            }
        }

        /// <summary>
        /// Cuts off the text and append three dots when the text size passes the given size.
        /// </summary>
        /// <param name="text">Text to check size of</param>
        /// <param name="font">Font used to measure string</param>
        /// <param name="size">Size of string</param>
        /// <param name="e">PaintEventArgs containing the graphics to use to paint the control</param>
        /// <returns>Text cut off after the size is passed</returns>
        public static string SetTextWidth(string text, Font font, int size, PaintEventArgs e)
        {
            // Widths come from Graphics.MeasureString with the given font, so the result depends
            // on the graphics context of the paint event. Text that already fits is returned
            // unchanged.
            if (e.Graphics.MeasureString(text, font).Width > size)
            {
                // Each pass removes two characters and measures again until the text fits within
                // size or none is left.
                while (text.Length > 0 && e.Graphics.MeasureString(text, font).Width > size)
                text = text.Substring(0, Math.Max(0, text.Length - 2));

                // Two more characters are dropped before "..." is appended, to make room for the
                // dots.
                return text.Substring(0, Math.Max(0, text.Length - 2)) + "...";
            }
            else return text;
        }

        /// <summary>
        /// Get formatted file size
        /// </summary>
        /// <param name="size">size in bytes</param>
        /// <returns>Formatted file size</returns>
        public static string GetFormattedFileSize(long size)
        {
            // Sizes use decimal units (1000, not 1024), and B and KB are whole numbers from
            // integer division, so 1999 gives "1 KB". In MB, values under 10,000,000 keep up to
            // two decimals, values under 100,000,000 keep one, and larger ones are whole. For
            // example 1,234,567 gives "1.23 MB", 12,345,678 gives "12.3 MB" and 123,456,789 gives
            // "123 MB". GB keeps two decimals below 10,000,000,000 and one above, so 1,500,000,000
            // gives "1.5 GB" and 12,345,678,901 gives "12.3 GB". There is no TB step, and negative
            // sizes fall into the B branch.
            return size < 1000                      // 999 B
                    ? size.ToString() + " B"
                    : size < 1000000                // 999 KB
                        ? (size / 1000).ToString() + " KB"
                        : size < 1000000000         // 999 MB
                            ? (size >= 100000000    // 100,000,000  -> 100 MB
                                ? (size / 1000000).ToString()
                                : ((decimal)size / 1000000).ToString(size < 10000000 ? "0.##" : "0.#"))
                                    + " MB"
                            : ((decimal)size / 1000000000).ToString(size < 10000000000 ? "0.##" : "0.#")    // 999.99 GB
                                + " GB";
        }

        /// <summary>
        /// Get formatted file size
        /// </summary>
        /// <param name="sb">StringBuilder receiving the result</param>
        /// <param name="size">size in bytes</param>
        /// <param name="appendLine">Append a new line (NL) after formatted result</param>
        public static void GetFormattedFileSize(ref StringBuilder sb, long size, bool appendLine = false)
        {
            // The thresholds and decimal places here match the string-returning overload, so both
            // forms print the same text for the same size. Only the trailing unit is written with
            // AppendLine when appendLine is set.
            if (size < 1000)                // 999 B
            {
                sb.Append(size);

                if (appendLine)
                sb.AppendLine(" B");
                else
                sb.Append(" B");
            }
            else if (size < 1000000)        // 999 KB
            {
                sb.Append(size / 1000);

                if (appendLine)
                sb.AppendLine(" KB");
                else
                sb.Append(" KB");
            }
            else if (size < 1000000000)     // 999 MB
            {
                // Same rounding as the string form: 5,000,000 gives "5", 55,500,000 gives "55.5"
                // and 250,000,000 gives "250", each followed by " MB".
                sb.Append(size >= 100000000         // 100,000,000 -> 100 MB
                    ? (size / 1000000).ToString()
                    : ((decimal)size / 1000000).ToString(size < 10000000 ? "0.##" : "0.#"));

                if (appendLine)
                sb.AppendLine(" MB");
                else
                sb.Append(" MB");
            }
            else                            // 999.99 GB
            {
                // 2,345,000,000 gives "2.35" and 23,450,000,000 gives "23.4" (or the nearest value
                // the 0.# format rounds to), followed by " GB".
                sb.Append(((decimal)size / 1000000000).ToString(size < 10000000000 ? "0.##" : "0.#"));

                if (appendLine)
                sb.AppendLine(" GB");
                else
                sb.Append(" GB");
            }
        }

        /// <summary>
        /// Get formatted file size
        /// </summary>
        /// <param name="size">size in bytes</param>
        /// <returns>Formatted file size</returns>
        public static string GetFormattedFileSize(ulong size)
        {
            // This is the unsigned twin of the long overload with the same thresholds and formats.
            // It has no negative case, so every value below 1000 prints as bytes.
            return size < 1000                      // 999 B
                    ? size.ToString() + " B"
                    : size < 1000000                // 999 KB
                        ? (size / 1000).ToString() + " KB"
                        : size < 1000000000         // 999 MB
                            ? (size >= 100000000    // 100,000,000  -> 100 MB
                                ? (size / 1000000).ToString()
                                : ((decimal)size / 1000000).ToString(size < 10000000 ? "0.##" : "0.#"))
                                    + " MB"
                            : ((decimal)size / 1000000000).ToString(size < 10000000000 ? "0.##" : "0.#")    // 999.99 GB
                                + " GB";
        }

        /// <summary>
        /// 0.##
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string GetFormattedSize(long size)
        {
            // Unlike GetFormattedFileSize, this divides by 1024 three times and always reports GB.
            // For example 1,073,741,824 gives "1 GB", 1,610,612,736 gives "1.5 GB" and 500,000
            // gives "0 GB". Decimal division keeps the fraction, and "0.##" drops trailing zeros.
            return string.Format("{0:0.##}", (decimal)size / 1024 / 1024 / 1024) + " GB";
        }

        /// <summary>
        /// 0.##
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string GetFormattedSize(ulong size)
        {
            // Binary GB with two decimals at most, like the long overload: 2,147,483,648 gives "2
            // GB".
            return string.Format("{0:0.##}", (decimal)size / 1024 / 1024 / 1024) + " GB";
        }
    }
}
