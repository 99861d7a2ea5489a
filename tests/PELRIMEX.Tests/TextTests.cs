using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PELRIMEX.Hash;
using PELRIMEX.IO;
using PELRIMEX.Translate;
using Xunit;

namespace PELRIMEX.Tests
{
    public class TextTests
    {
        /// <summary>
        /// A language file as Trans.Init reads it: a header, then one section of texts with
        /// 16-bit IDs. A negative ID is followed by the CRC-32C of the text.
        /// </summary>
        static void WriteLang(string file, params (short id, string text, uint? crc)[] texts)
        {
            using var bw = Data.BW;
            Try.Write(bw, () =>
            {
                bw.Write(Encoding.UTF8.CodePage);
                foreach (var s in new[] { "1", "Win", "Test" })
                {
                    // Lengths are stored minus one, so "Win" writes 2 and then its three bytes.
                    bw.Write((byte)(s.Length - 1));
                    bw.Write(Encoding.ASCII.GetBytes(s));
                }
                bw.Write(false);
                bw.Write((short)1);
                bw.Write((short)1);
                bw.Write((byte)0);
                bw.Write((byte)'S');
                // The count is one byte, so a section holds at most 255 texts.
                bw.Write((byte)texts.Length);
                foreach (var (id, text, crc) in texts)
                {
                    var b = Encoding.UTF8.GetBytes(text);
                    // A negative ID marks a text followed by its checksum: ID 2 with a CRC is
                    // written as -2.
                    bw.Write(crc == null ? id : (short)-id);
                    // The cast keeps only the low 8 bits, so a text must stay under 256 UTF-8
                    // bytes.
                    bw.Write((byte)b.Length);
                    bw.Write(b);
                    if (crc != null)
                        bw.Write(crc.Value);
                }
            }, file, 0, true);
        }

        [Fact]
        public void TranslationReplacesTextsWhoseChecksumHolds()
        {
            var dir = Start.Folder("Langs");
            // en.dat gives the source texts; the translation is matched to them by ID.
            WriteLang(dir + "en.dat", (1, "Snow", null), (2, "Wind", null), (3, "Quit", null));
            WriteLang(dir + "de.lang", (1, "Schnee", null),
                (2, "Wind!", Crc32C.Get(Encoding.UTF8.GetBytes("Wind!"))), (3, "Ende", 0u));
            try
            {
                Assert.True(Trans.Init(dir, "de", true));
                Assert.Equal("Schnee", Trans.Get("Snow"));
                Assert.Equal("Wind!", Trans.Get("Wind"));
                Assert.Equal("Quit", Trans.Get("Quit"));
                // A text with no ID in the files comes back unchanged.
                Assert.Equal("Rain", Trans.Get("Rain"));
            }
            finally { Trans.Init(dir, Str.Empty); }
            Assert.Equal("Snow", Trans.Get("Snow"));
        }

        [Fact]
        public void SplitTrimDropsEntriesEmptyAfterTrimming()
        {
            Assert.Equal(new List<string> { "a", "b" }, Str.SplitTrim(" a , ,b ", ","));
            Assert.Equal(new List<string> { "a", "b" }, Str.SplitTrim("*a*,**,b", new[] { '*' }, ","));
        }

        [Fact]
        public void TimeForFileNamesHasNoColons()
        {
            Assert.Equal("2024-03-05_14-07_09", Time.ToStr(new DateTime(2024, 3, 5, 14, 7, 9), true));
            Assert.Equal("2024.03.05-14:07", Time.ToStr(new DateTime(2024, 3, 5, 14, 7, 9)));
        }

        [Fact]
        public void WeekStartsOnOrBeforeTheDay()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The first day of the week depends on the culture; de-DE starts on Monday.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // 13 December 2026 is a Sunday, so its week began on Monday the 7th, with the time
                // dropped.
                Assert.Equal(new DateTime(2026, 12, 7), Time.GetWeekStart(new DateTime(2026, 12, 13, 15, 0, 0)));
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void JoinAppendsAnExtraThatIsNotEmpty()
        {
            Assert.Equal("abc", Str.Join(new[] { "a", "b" }, "c", Str.Empty, 2));
        }

        [Fact]
        public void TextCutToAWidthTooSmallForAnyCharacterIsTheDots()
        {
            using var bmp = new Bitmap(10, 10);
            using var g = Graphics.FromImage(bmp);
            Assert.Equal("...", Str.SetTextWidth("abc", SystemFonts.DefaultFont, 0, new PaintEventArgs(g, Rectangle.Empty)));
        }

        [Fact]
        public void SequenceIsFoundAfterAnEarlierBrokenRun()
        {
            Assert.True(StrSearch.Find("a b", "a x a b"));
            Assert.True(new StrSearch("a b", true, true, true, StringComparison.Ordinal).Find("a x a b"));
            // The words must follow each other: "x" sits between "a" and "b", so there is no
            // match.
            Assert.False(StrSearch.Find("a b", "a x b"));
        }

        [Fact]
        public void PathsSplitIntoFolderNameAndExtension()
        {
            // The dot in the folder "b.c" must not be taken for the extension.
            var file = Str.Join(Str.DS, "a", Str.DS, "b.c", Str.DS, "name.txt");
            Assert.Equal("name.txt", Paths.GetName(file));
            Assert.Equal("name", Paths.GetNameWithoutExt(file));
            Assert.Equal(Str.Join(Str.DS, "a", Str.DS, "b.c"), Paths.GetDir(file));
            Assert.Equal(Str.Join(Str.DS, "a", Str.DS, "b.c", Str.DS, "name.dat"), Paths.ReplaceExt(file, "dat"));
        }

        [Fact]
        public void FoldersListSortedAndDeleteAllButOne()
        {
            var dir = Start.Folder("List");
            foreach (var n in new[] { "b.key", "A.key", "c.txt" })
                File.WriteAllText(dir + n, n);
            Assert.True(Folders.GetFilesSorted(dir, ".key", out List<string> files, out var count));
            Assert.Equal(new List<string> { dir + "A.key", dir + "b.key" }, files);
            Assert.Equal(2, count);
            Assert.True(Folders.DeleteFilesExcept(dir, ".key", dir + "b.key"));
            // GetFiles gives no fixed order, so the result is sorted first; c.txt survives because
            // only .key files are deleted.
            Assert.Equal(new[] { dir + "b.key", dir + "c.txt" }, Directory.GetFiles(dir).OrderBy(f => f));
        }
    }
}
