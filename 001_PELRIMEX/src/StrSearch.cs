using static PELRIMEX.Str;
using System;

namespace PELRIMEX
{
    /// <summary>
    /// Search for sub-string, with options
    /// </summary>
    public sealed class StrSearch
    {
        /// <summary>
        /// Set once in the constructor; one instance can be reused for many Find calls.
        /// </summary>
        private readonly bool MatchStart, MatchEnd, MatchSequence;
        private readonly StringComparison StrCase;
        private readonly int ToFindLen;
        private readonly string[] ToFind, Sep;

        /// <summary>
        /// Initialize and setup search rules
        /// </summary>
        /// <param name="find">String to count inside text</param>
        /// <param name="matchStart">String match start</param>
        /// <param name="matchEnd">String match end</param>
        /// <param name="matchSequence">String match sequence</param>
        /// <param name="strCase">String case-sensitivity</param>
        /// <param name="sep">Separators used to split the string. If none is supplied, then 'Str.SepSP' is used as default</param>
        public StrSearch(string find, bool matchStart, bool matchEnd, bool matchSequence, StringComparison strCase, params string[] sep)
        {
            // Split drops empty entries, so a find string of only separators yields no words and
            // every Find returns true.
            ToFind = find.Split(Sep = GetSep(sep), RemEmpty);
            ToFindLen = ToFind.Length;
            MatchStart = matchStart;
            MatchEnd = matchEnd;
            MatchSequence = matchSequence;
            StrCase = strCase;
        }

        /// <summary>
        /// Initialize and setup search rules
        /// </summary>
        /// <param name="find">String to count inside text</param>
        /// <param name="matchStart">String match start</param>
        /// <param name="matchEnd">String match end</param>
        /// <param name="matchSequence">String match sequence</param>
        /// <param name="strCase">String case-sensitivity</param>
        /// <param name="gotData">Get's true if there is data, else false</param>
        /// <param name="sep">Separators used to split the string. If none is supplied, then 'Str.SepSP' is used as default</param>
        public StrSearch(string find, bool matchStart, bool matchEnd, bool matchSequence, StringComparison strCase, out bool gotData, params string[] sep)
        {
            ToFind = find.Split(Sep = GetSep(sep), RemEmpty);
            // gotData is false when find had no words; Find would then match anything.
            gotData = (ToFindLen = ToFind.Length) > 0;
            MatchStart = matchStart;
            MatchEnd = matchEnd;
            MatchSequence = matchSequence;
            StrCase = strCase;
        }

        /// <summary>
        /// True if there is at least one sub-string to search for, else false. Opposite of StrSearch.NoData
        /// </summary>
        public bool GotData
        {
            get => ToFindLen > 0;
        }

        /// <summary>
        /// True if there is no sub-string to search for, else false. Opposite of StrSearch.GotData
        /// </summary>
        public bool NoData
        {
            get => ToFindLen == 0;
        }

        /// <summary>
        /// Find string after last success find. Start search where last search stopped.
        /// </summary>
        /// <param name="where">Strings to search inside</param>
        /// <returns>Returns true if the string contains what is being searched for, else false</returns>
        public bool Find(string[] where)
        {
            // index restarts at 0 on every call, so each call searches from the first word. start
            // is where the search for the current run's first word began.
            int index = 0, start = 0;
            int len = where.Length;

            //===============================================================================
            bool Found(string t)
            {
                int i = index;

                while (i < len)
                {
                    // Both flags mean whole-word equality; start only means prefix, end only means
                    // suffix, neither means substring.
                    if (MatchStart == true && MatchEnd == true)
                    {
                        if (where[i].Equals(t, StrCase))
                            return SetIndex();
                    }
                    else if (MatchStart == true)
                    {
                        if (where[i].StartsWith(t, StrCase))
                            return SetIndex();
                    }
                    else if (MatchEnd == true)
                    {
                        if (where[i].EndsWith(t, StrCase))
                            return SetIndex();
                    }
                    else if (where[i].IndexOf(t, StrCase) > -1)
                        return SetIndex();

                    // Once a word has matched in sequence mode, the next word must be at the very
                    // next position; a gap fails this run.
                    if (index > start && MatchSequence == true)
                        break;
                    ++i;
                }
                                
                bool SetIndex()
                {
                    // In sequence mode the next search starts after the match, so one word cannot
                    // satisfy two search words; otherwise it can match the same word again.
                    index = MatchSequence ? i + 1 : i;
                    return true;
                }

                return false;
            }
            //===============================================================================

            
            //Well if array[string1, string2, string3] to look for any of these strings in array[string1, string2] and matchSeq = true, then no matter what just return false.
            if (len < ToFindLen && MatchSequence == true)
                return false;
            

            // Every search word must be found; one miss returns false. In sequence mode a broken
            // run starts again one word after where it began.
            for (int i = 0; i < ToFindLen; i++)
            {
                if (!Found(ToFind[i]))
                {
                    if (i == 0 || !MatchSequence) return false;
                    start = index -= i - 1;
                    i = -1;
                }
            }

            return true;
        }

        /// <summary>
        /// Find string after last success find in this string. Start search where last search stopped.
        /// </summary>
        /// <param name="where">String to search inside</param>
        /// <returns>Returns true if the string contains what is being searched for, else false</returns>
        public bool Find(string where)
        {
            // Uses the same separators as the search words, so both sides are split the same way.
            return Find(where.Split(Sep, RemEmpty));
        }

        private static string[] GetSep(string[] sep)
        {
            // An empty separator list falls back to Str.SepSP.
            return sep.Length == 0 ? SepSP : sep;
        }

        /// <summary>
        /// Find string after last success find in this string. Start search where last search stopped.
        /// </summary>
        /// <param name="find">String to find inside this string</param>
        /// <param name="text">String to search inside</param>
        /// <param name="matchStart">Consisdder <paramref name="find"/> matched when it starts with param <paramref name="text"/></param>
        /// <param name="matchEnd">Consisdder <paramref name="find"/> matched when it ends with with param <paramref name="text"/></param>
        /// <param name="matchSequence">Consisdder <paramref name="find"/> only matches if param <paramref name="find"/> contains each of sub-strings in sequnce with param <paramref name="text"/></param>
        /// <param name="strCase">Case-sensitive <paramref name="find"/> search inside param <paramref name="text"/> ? default is <see cref="StringComparison.Ordinal"/></param>
        /// <param name="sep">Seperator which is used to split sub-string. If none is supplied, then 'Str.SepSP' is used as default</param>
        /// <returns>Returns true if the string contains what is being searched for, else false</returns>
        public static bool Find(string find, string text, bool matchStart = true, bool matchEnd = true, bool matchSequence = true, StringComparison strCase = StringComparison.Ordinal, params string[] sep)
        {
            // Same rules as the instance Find, but with defaults of exact, case-sensitive,
            // in-order matching.
            string[] toFind = find.Split(GetSep(sep), RemEmpty);
            string[] where = text.Split(GetSep(sep), RemEmpty);
            
            int index = 0, start = 0;
            int len = where.Length;

            //===============================================================================
            bool Found(string t)
            {
                int i = index;

                while (i < len)
                {
                    if (matchStart & matchEnd)//strict find
                    {
                        if (where[i].Equals(t, strCase))
                            return SetIndex();
                    }
                    else if (matchStart)
                    {
                        if (where[i].StartsWith(t, strCase))
                            return SetIndex();
                    }
                    else if (matchEnd)
                    {
                        if (where[i].EndsWith(t, strCase))
                            return SetIndex();
                    }
                    else if (where[i].IndexOf(t, strCase) > -1)
                        return SetIndex();

                    // Non-short-circuit & is used, but both sides are plain bools so the result is
                    // the same as &&.
                    if (index > start & matchSequence)
                        break;
                    ++i;
                }

                bool SetIndex()
                {
                    index = matchSequence ? i + 1 : i;
                    return true;
                }

                return false;
            }
            //===============================================================================

            int len1 = toFind.Length;

            //Well if array[string1, string2, string3] to look for any of these strings in array[string1, string2] and matchSeq = true, then no matter what just return false.
            if (len < len1 & matchSequence)
                return false;
            
            // An empty find string means no words, so this returns true for any text. A broken
            // run in sequence mode starts again one word after where it began.
            for (int i = 0; i < len1; i++)
            {
                if (!Found(toFind[i]))
                {
                    if (i == 0 || !matchSequence) return false;
                    start = index -= i - 1;
                    i = -1;
                }
            }
            
            return true;
        }
    }//Clas end
}
