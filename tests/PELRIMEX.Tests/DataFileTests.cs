using System.IO;
using PELRIMEX.IO;
using Xunit;

namespace PELRIMEX.Tests
{
    public class DataFileTests
    {
        /// <summary>
        /// Every read and write uses this key unless a test passes another.
        /// </summary>
        static readonly byte[] Key = Str.ToBytes("key");

        static bool Write(string file, EncryptionType encr, int version = 2, byte[] key = null)
        {
            using var bw = Data.BW;
            // Written as version 2, which is the version Read expects.
            return Try.Write(bw, () => { bw.Write("snow"); bw.Write(42); }, file, version, true, 8, null, encr, key ?? Key);
        }

        static BinaryReader Read(string file, out int version, byte[] key = null)
            => Try.BR(file, out version, 2, true, null, key ?? Key);

        [Theory]
        [InlineData(EncryptionType.None)]
        [InlineData(EncryptionType.Unsafe)]
        [InlineData(EncryptionType.Safe)]
        [InlineData(EncryptionType.SafeText)]
        public void WrittenFileReadsBack(EncryptionType encr)
        {
            var file = Start.Folder("Data") + "set.dat";
            Assert.True(Write(file, encr));
            // Only the plain type leaves the text readable in the file.
            Assert.Equal(encr == EncryptionType.None, File.ReadAllText(file).Contains("snow"));
            using var br = Read(file, out var version);
            Assert.Equal(2, version);
            Assert.Equal("snow", br.ReadString());
            Assert.Equal(42, br.ReadInt32());
        }

        [Fact]
        public void FaultsAreReportedByTheirCodes()
        {
            var dir = Start.Folder("Faults");
            // A missing file is reported through the version out value, not by an exception.
            using (Read(dir + "missing.dat", out var missing))
                Assert.True(Try.FileMissing(missing));

            var file = dir + "set.dat";
            Write(file, EncryptionType.None);
            var bytes = File.ReadAllBytes(file);
            // Flipping the lowest bit of the last byte must be seen as corruption.
            bytes[bytes.Length - 1] ^= 1;
            File.WriteAllBytes(file, bytes);
            using (Read(file, out var changed))
                Assert.True(Try.FileIsCorrupted(changed));

            // The hash is keyed by the file name, so a renamed file is no longer trusted.
            Write(file, EncryptionType.None);
            File.Move(file, dir + "renamed.dat");
            using (Read(dir + "renamed.dat", out var renamed))
                Assert.True(Try.FileIsCorrupted(renamed));

            // A file with version 3, when 2 is expected, counts as having no data, but not as
            // corrupted, and its reader is empty.
            Write(file, EncryptionType.None, 3);
            using (var br = Read(file, out var newer))
            {
                Assert.False(Try.FileHasData(newer));
                Assert.False(Try.FileIsCorrupted(newer));
                Assert.Equal(0, br.BaseStream.Length);
            }

            // A SafeText file read with a different key must report that decryption failed.
            Write(file, EncryptionType.SafeText);
            using (Read(file, out var wrongKey, Str.ToBytes("other")))
                Assert.True(Try.FileDecryptionFailed(wrongKey));
        }

        [Fact]
        public void ConditionalWritesSkipWhatTheirRuleFinds()
        {
            var dir = Start.Folder("Skip");
            Try.WriteCondition = true;
            File.WriteAllText(dir + "b.txt", "b");
            // With FileInDir the write is skipped because b.txt is in the folder, yet it still
            // returns true.
            Assert.True(Try.WriteTextCon("a", dir + "_b.txt", SkipPathType.FileInDir));
            Assert.False(File.Exists(dir + "_b.txt"));
            Assert.True(Try.WriteTextCon("a", dir + "a.txt", SkipPathType.FileInDir));
            // Without a rule the existing a.txt is kept, while SkipPathType.None below overwrites
            // it.
            Assert.True(Try.WriteTextCon("again", dir + "a.txt"));
            Assert.Equal("a", File.ReadAllText(dir + "a.txt"));
            Assert.True(Try.WriteTextCon("again", dir + "a.txt", SkipPathType.None));
            Assert.Equal("again", File.ReadAllText(dir + "a.txt"));
        }

        [Fact]
        public void LinesOfATextFileAreReadWithoutTheLastLineBreak()
        {
            var file = Start.Folder("Lines") + "update.txt";
            // The trailing line break must not add an empty last line.
            File.WriteAllText(file, "folder\r\nname\r\n");
            Assert.True(Files.ReadLines(file, out var lines, out var count, true));
            Assert.Equal(new[] { "folder", "name" }, lines);
            Assert.Equal(2, count);
            // A missing file returns false and sets count to 0.
            Assert.False(Files.ReadLines(file + ".missing", out _, out count, true));
            Assert.Equal(0, count);
        }
    }
}
