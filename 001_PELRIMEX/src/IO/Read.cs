/*
 * Reads a whole file, or the part after a byte offset, as bytes, one string or a list of lines.
 * Every method opens the file with FileShare.None, so the open fails while the file is open
 * elsewhere. On any exception a method shows the message through UI.Say with true and returns an
 * empty array, string or list. An empty result can therefore mean either an empty file or a failed
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PELRIMEX.Interface;

namespace PELRIMEX.IO
{
    public sealed class Read
    {
        #region Bytes
        public static byte[] Bytes(string file)
        {
            try
            {
                using (BinaryReader br = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None)))
                {
                    return br.ReadBytes((int)br.BaseStream.Length);
                }
            }
            catch (Exception ex)
            {
                UI.Say(ex.Message, true);
                return new byte[] { };
            }
        }

        public static byte[] Bytes(string file, int start, int count)
        {
            try
            {
                using (BinaryReader br = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None)))
                {
                    // start is a byte offset. ReadBytes returns fewer than count bytes, possibly
                    // none, when the file ends first; for example, a 10-byte file read with start
                    // 8 and count 5 yields 2 bytes.
                    br.BaseStream.Position = start;
                    return br.ReadBytes(count);
                }
            }
            catch (Exception ex)
            {
                UI.Say(ex.Message, true);
                return new byte[] { };
            }
        }
        #endregion

        #region Text
        /// <summary>
        /// ReadLine strips line terminators. With ignoreEmpty, only lines exactly equal to
        /// Str.Empty are dropped, so a line of spaces is kept. The StreamReader(Stream, Encoding)
        /// constructor also honours a byte order mark, which can override enc.
        /// </summary>
        public static List<string> TextLines(string file, bool ignoreEmpty, Encoding enc)
        {
            try
            {
                using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None), enc))
                {
                    List<string> lines = new List<string>();
                    if (ignoreEmpty)
                    {
                        while (!r.EndOfStream)
                        {
                            string line = r.ReadLine();
                            if (line != Str.Empty)
                            {
                                lines.Add(line);
                            }
                        }
                    }
                    else
                    {
                        while (!r.EndOfStream)
                        {
                            lines.Add(r.ReadLine());
                        }
                    }
                    r.Close();
                    return lines;
                }
            }
            catch (Exception ex)
            {
                UI.Say(ex.Message, true);
                return new List<string>();
            }
        }

        public static List<string> TextLines(string file, int position, bool ignoreEmpty, Encoding enc)
        {
            try
            {
                using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None), enc))
                {
                    List<string> lines = new List<string>();
                    // The position is set on the underlying stream before the reader buffers
                    // anything, so it counts bytes rather than characters. With a multi-byte
                    // encoding it needs to fall on a character boundary.
                    r.BaseStream.Position = position;
                    if (ignoreEmpty)
                    {
                        while (!r.EndOfStream)
                        {
                            string line = r.ReadLine();
                            if (line != Str.Empty)
                            {
                                lines.Add(line);
                            }
                        }
                    }
                    else
                    {
                        while (!r.EndOfStream)
                        {
                            lines.Add(r.ReadLine());
                        }
                    }
                    r.Close();
                    return lines;
                }
            }
            catch (Exception ex)
            {
                UI.Say(ex.Message, true);
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the whole decoded content as one string, line breaks included.
        /// </summary>
        public static string Text(string file, Encoding enc)
        {
            try
            {
                using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None), enc))
                {
                    return r.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                UI.Say(ex.Message, true);
                return Str.Empty;
            }
        }

        public static string Text(string file, int position, Encoding enc)
        {
            try
            {
                using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None), enc))
                {
                    // Follows the same byte-offset rule as TextLines with a position.
                    r.BaseStream.Position = position;
                    return r.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                UI.Say(ex.Message, true);
                return Str.Empty;
            }
        }
        #endregion
    }
}
