/*
 * Wraps file reads, writes, creation and deletion in retry loops. Most operations make ten
 * attempts 100 ms apart, then either give up quietly (silent) or ask the user through Retry
 * whether to keep trying. Reads never throw to the caller: on failure they return an empty reader,
 * an empty array or an empty string, and some overloads also report success or existence through
 * out parameters. Write frames data as a hash header followed by a body of marker, version,
 * encryption type and payload. BR undoes that framing through CheckHeader, CheckHash and
 * ReadContent, and reports a version code whose negative values mean empty, corrupted,
 * undecryptable or missing. Writers for locked files stay open in two parallel lists, and
 * WriteCondition chains the *Con methods so the first failure stops the rest.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using PELRIMEX.Hash;
using PELRIMEX.Interface;
using PELRIMEX.Threads;
using PELRIMEX.Translate;
using static System.IO.File;
using static PELRIMEX.Data;
using static PELRIMEX.IO.Files;
using static PELRIMEX.IO.Folders;
using static PELRIMEX.IPC;
using static PELRIMEX.IO.Paths;
using static PELRIMEX.Interface.UI;
using IContainer = System.ComponentModel.IContainer;
using static PELRIMEX.Translate.Trans;

namespace PELRIMEX.IO
{
	/// <summary>
	/// A set of try/catch actions that provide silencing, failure detection, return values through method arguments, user confirmation to continue work, and automatic retrying.
	/// </summary>
	public static class Try
	{
		#region VAR
		/// <summary>
		/// Paired with LockedWriters by index: the writer at index i belongs to the path at index
		/// i. Every add and remove changes both lists together while holding L, so the indexes stay
		/// aligned.
		/// </summary>
		private static readonly List<string> LockedFiles = new List<string>();
		private static readonly List<BinaryWriter> LockedWriters = new List<BinaryWriter>();
		/// <summary>
		/// Guards both locked lists. Write, DeleteLockedFile and DisposeLockedFiles all take it
		/// before touching either list.
		/// </summary>
		private static readonly object L = new object();
		/// <summary>
		/// Shared by every *Con method. Once one of them fails it becomes false, and from then on
		/// each *Con call does nothing and returns false until other code sets it back to true.
		/// </summary>
		public static bool WriteCondition = true;
		/// <summary>
		/// -1
		/// </summary>
		private const int EmptyFile = -1;
		/// <summary>
		/// -2
		/// </summary>
		private const int CorruptedFile = -2;
		/// <summary>
		/// -3
		/// </summary>
		private const int FailedToDecryptFile = -3;
		/// <summary>
		/// -4
		/// </summary>
		private const int MissingFile = -4;
		#endregion
		#region BOOL
		/// <summary>
		/// Interprets the version code returned by BR and SR: 0 and up is the stored file version,
		/// and the negative constants are error states. Example: MissingFile (-4) gives FileExists
		/// false, FileMissing true and FileIsEmpty true. FileIsEmpty counts every negative code, so
		/// a corrupted file also counts as empty.
		/// </summary>
		public static bool FileDecryptionFailed(int version) => version == FailedToDecryptFile;
		public static bool FileIsCorrupted(int version) => version == CorruptedFile;
		public static bool FileExists(int version) => version > MissingFile;
		public static bool FileMissing(int version) => version == MissingFile;
		/// <summary>
		/// -1 < version
		/// </summary>
		public static bool FileHasData(int version) => version > EmptyFile;
		/// <summary>
		/// 0 > version
		/// </summary>
		public static bool FileIsEmpty(int version) => version < 0;
		#endregion
		#region DELETE
		/// <summary>
		/// Closes the writer that Write keeps open for this path, if there is one, and then deletes
		/// the file.
		/// </summary>
		public static void DeleteLockedFile(string file, bool silent = false)
		{
			lock (L)
			{				
				// List lookup matches the exact string. A path spelled differently from the one
				// passed to Write with lockFile is not found, and its writer stays open.
				var i = LockedFiles.IndexOf(file);
				if (i > -1)
				{
					LockedFiles.RemoveAt(i);
					// The stream is closed before the delete below, because this class would
					// otherwise keep the file open.
					LockedWriters[i].BaseStream.Dispose();
					LockedWriters.RemoveAt(i);
				}
			}
			// Runs outside the lock. A delete that fails here is only reported through Say and is
			// not retried.
			try
			{
				if (File.Exists(file))
					File.Delete(file);
			}
			catch (Exception e) { Say(silent, e, true, null); }
		}
		/// <summary>
		/// Closes the streams and empties both lists, so a later Write with lockFile on the same
		/// path opens a new writer.
		/// </summary>
		public static void DisposeLockedFiles(bool silent = false)
		{
			try
			{
				lock (L)
				{
					foreach (var bw in LockedWriters)
						bw.BaseStream.Dispose();
					LockedFiles.Clear();
					LockedWriters.Clear();
				}
			}
			catch (Exception e) { Say(silent, e, true, null); }
		}
		#endregion
		#region BINARY READER
		#region AS SINGLE METHODS
		/// <summary>
		/// True when Retry returns false. The retry loops then stop and return their failure value;
		/// otherwise they loop again.
		/// </summary>
		private static bool Cancel(Exception ex) => !Retry(ex.Message, false, "Try again");

		/// <summary>
		/// Reads the whole file into memory and returns a reader over that copy, so the file itself
		/// is closed before the caller reads. A missing file, an empty file or giving up all give
		/// an empty reader.
		/// </summary>
		public static BinaryReader BinaryReader(string file, bool silent = false)
		{
			// Retry budget. The check t-- > 0 passes for t = 9 down to 1, so there are nine waits;
			// the tenth failure sees 0, sets t to -1 and asks (or quits if silent). If the user
			// retries, t keeps falling, so each later failure asks again at once.
			var t = 9;
			while (true)
				try
				{
					// A missing file is not an error and returns at once without using any
					// retries.
					if (Files.Missing(file))
						return Data.BR();
					using (var r = Files.BR(file))
					{
						// The long length is cast to int, and the method asks for the whole file
						// in a single ReadBytes call.
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.BR();
						var data = r.ReadBytes(len);
						return Data.BR(data);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return Data.BR(); }
		}
		/// <summary>
		/// Same flow as the overload above, but the returned reader is built with the given
		/// encoding.
		/// </summary>
		public static BinaryReader BinaryReader(string file, Encoding enc, bool silent = false)
		{
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
						return Data.BR();
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.BR();
						var data = r.ReadBytes(len);
						return Data.BR(data, enc);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return Data.BR(); }
		}
		/// <summary>
		/// success becomes false only when the file is missing or the loop gives up. An existing
		/// empty file still reports true, with an empty reader.
		/// </summary>
		public static BinaryReader BinaryReader(string file, out bool success, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
					{
						success = false;
						return Data.BR();
					}
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.BR();
						var data = r.ReadBytes(len);
						return Data.BR(data);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.BR(); } }
		}
		public static BinaryReader BinaryReader(string file, out bool success, Encoding enc, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
					{
						success = false;
						return Data.BR();
					}
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.BR();
						var data = r.ReadBytes(len);
						return Data.BR(data, enc);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.BR(); } }
		}
		/// <summary>
		/// Existence is checked outside the try on every pass. If the file disappears between
		/// retries, the next pass returns with exists and success both false instead of waiting
		/// again.
		/// </summary>
		public static BinaryReader BinaryReader(string file, out bool success, out bool exists, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
			{
				if (!(exists = Files.Is(file)))
				{
					success = false;
					return Data.BR();
				}
				try
				{
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.BR();
						var data = r.ReadBytes(len);
						return Data.BR(data);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.BR(); } }
			}
		}
		public static BinaryReader BinaryReader(string file, out bool success, out bool exists, Encoding enc, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
			{
				if (!(exists = Files.Is(file)))
				{
					success = false;
					return Data.BR();
				}
				try
				{
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.BR();
						var data = r.ReadBytes(len);
						return Data.BR(data, enc);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.BR(); } }
			}
		}
		/// <summary>
		/// Same read-and-retry flow as BinaryReader, but the bytes are wrapped in a StreamReader
		/// for text use.
		/// </summary>
		public static StreamReader StreamReader(string file, bool silent = false)
		{
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
						return Data.SR();
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.SR();
						return Data.SR(r.ReadBytes(len));
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return Data.SR(); }
		}
		public static StreamReader StreamReader(string file, Encoding enc, bool silent = false)
		{
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
						return Data.SR();
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.SR();
						return Data.SR(r.ReadBytes(len), enc);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return Data.SR(); }
		}
		/// <summary>
		/// success follows the same rules as the matching BinaryReader overload: false for a
		/// missing file or on giving up, true for an empty one.
		/// </summary>
		public static StreamReader StreamReader(string file, out bool success, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
					{
						success = false;
						return Data.SR();
					}
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.SR();
						return Data.SR(r.ReadBytes(len));
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.SR(); } }
		}
		public static StreamReader StreamReader(string file, out bool success, Encoding enc, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
					{
						success = false;
						return Data.SR();
					}
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.SR();
						return Data.SR(r.ReadBytes(len), enc);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.SR(); } }
		}
		/// <summary>
		/// Normally method would return a proper <see cref="BinaryReader"/>.<br/>
		/// Use this method when you specifically need <see cref="StreamReader"/>.<br/>
		/// This method is not designed for <b>encryption</b> or <b>hash check</b>, use <see cref="BinaryReader"/> instead.
		/// </summary>
		public static StreamReader StreamReader(string file, out bool success, out bool exists, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
			{
				// Assigns exists and tests it in one step. This runs before each attempt, so the
				// last pass decides the value the caller sees.
				if (!(exists = Files.Is(file)))
				{
					success = false;
					return Data.SR();
				}
				try
				{
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.SR();
						return Data.SR(r.ReadBytes(len));
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.SR(); } }
			}
		}
		/// <summary>
		/// Normally method would return a proper <see cref="BinaryReader"/>.<br/>
		/// Use this method when you specifically need <see cref="StreamReader"/>.<br/>
		/// This method is not designed for <b>encryption</b> or <b>hash check</b>, use <see cref="BinaryReader"/> instead.
		/// </summary>
		public static StreamReader StreamReader(string file, out bool success, out bool exists, Encoding enc, bool silent = false)
		{
			success = true;
			var t = 9;
			while (true)
			{
				if (!(exists = Files.Is(file)))
				{
					success = false;
					return Data.SR();
				}
				try
				{
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return Data.SR();
						return Data.SR(r.ReadBytes(len), enc);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) { success = false; return Data.SR(); } }
			}
		}
		#endregion
		#region AS READERS WITH HASH CHECK OUTPUT
		/// <summary>
		/// Returns an empty <see cref="StreamReader"/> when read operation fails or hash integrity test fails.<br/>
		/// Method does not support input encryption.
		/// </summary>
		public static StreamReader SR(string file, out int version, uint maxVersion, out byte[] hash, out bool hashMatch, bool silent = false)
		{
			// Defaults for the early return, where the text file has no bytes.
			hash = new byte[0];
			version = EmptyFile;
			hashMatch = false;
			// Reads the raw text file as-is. The hash covers these exact bytes, so no encoding
			// step comes between the read and the check.
			var b = ReadData(file, out var exists, silent);
			if (b.Length == 0)
			{
				// Tells an existing empty file (-1) apart from a missing one (-4).
				version = exists ? EmptyFile : MissingFile;
				return Data.SR();
			}

			// The companion file written by WriteHash sits beside the text file with a "dat"
			// extension. From here on, messages name the .dat path.
			file = ReplaceExt(file, "dat");
			// hashStatus receives BR's version code. It is 0 only when the .dat framing and hash
			// check passed and the stored file version is 0, which is what WriteHash writes by
			// default. Passing maxVersion as default also rejects any higher version.
			using var r = BR(file, out var hashStatus, default, silent);
			// Eight bytes, to match the eightByteB2Hash stored by WriteHash.
			var size = 8;
			hash = B2.Get(b, size);
			// Example: text bytes b give hash H = B2.Get(b, 8). The .dat body starts with the
			// stored 8 bytes, and hashMatch is true only if they equal H, meaning the text has not
			// changed since WriteHash.
			if (hashStatus == 0 && (hashMatch = Data.IsEqual(r.ReadBytes(size), hash, size)))
			{
				// The byte after the hash is the textFileVersion from WriteHash. It must not
				// exceed maxVersion, or the text is rejected as a newer format.
				version = r.ReadByte();
				if (version > maxVersion)
				{
					version = EmptyFile;
					Say(silent, Get("File format issue:") + Str.NL + file, true, true, false);
					return Data.SR();
				}
				return Data.SR(b);
			}
			return Data.SR();
		}
		#endregion
		#region VERSION OUTPUT
		/// <summary>
		/// Returns an empty <see cref="BinaryReader"/> when read operation fails, hash integrity test fails, <br/>
		/// file version test fails or encryption test failure.<br/>
		/// </summary>
		public static BinaryReader BR(string file, out int version, uint maxVersion = default, bool silent = false, string crossUseID = null, byte[] key = null)
		{
			// Collects the read parameters into one struct that the helpers take by ref.
			ReadArgs a;
			a.silent = silent;
			a.file = file;
			a.crossUseID = crossUseID;
			a.maxVersion = maxVersion;
			a.key = key;

			// Same ten-attempt retry budget as the plain readers.
			int t = 9;
			while (true)
			{
				try
				{
					if (Files.Missing(a.file))
					{
						version = MissingFile;
						return Data.BR();
					}
					using (var r = Files.BR(a.file))
					{
						ReadLength n;
						n.len = (int)r.BaseStream.Length;
						using (var br = Data.BR(r.ReadBytes(n.len)))
						{
							// Six bytes are the smallest header: marker, size byte and a 4-byte
							// hash. CheckHeader also verifies the hash and moves the reader to the
							// start of the body.
							if (n.len > 6 && CheckHeader(br, ref a, ref n))
							{
								// The first body byte is a format marker that Write always sets to
								// 0. Any other value means a reader/format mismatch, not a damaged
								// file.
								version = br.ReadByte();
								// On success ReadContent overwrites version with the real stored
								// file version.
								if (version == 0)
									return ReadContent(br, out version, ref a, ref n);
								version = EmptyFile;
								SayVersionIssue("File reader version issue:", ref a);
								return Data.BR();
							}
							// Reached when the file is too short, the first byte is not 0, or the
							// keyed hash does not match.
							version = CorruptedFile;
							Say(silent, Get("Corrupted file:") + Str.NL + a.file, true, true, false);
							return Data.BR();
						}
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e))
					{
						// On giving up, the code still tells an existing file (empty) from a
						// missing one.
						version = File.Exists(file) ? EmptyFile : MissingFile;
						return Data.BR();
					} }
			}
		}

		#region READ HELPERS
		/// <summary>
		/// Read parameters shared by BR and its helpers.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ReadArgs
		{
			public bool silent;
			public string file;
			public string crossUseID;
			public uint maxVersion;
			public byte[] key;
		}
		/// <summary>
		/// Remaining byte count. CheckHash reduces it by the header size, and ReadContent uses the
		/// reduced value to size its payload reads.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ReadLength
		{
			public int len;
		}
		/// <summary>
		/// Method displays a <see cref="Say"/> to inform user that data read failed due to application version mismatch
		/// </summary>
		private static void SayVersionIssue(string reason, ref ReadArgs a)
			=> Say(a.silent, Get(reason) + Str.SP + GetName(a.file) + Str.NL + Get("Please update") + Str.SP + Sett.Product, true, true, false);
		/// <summary>
		/// Returns the result of hash check.
		/// </summary>
		private static bool CheckHeader(BinaryReader br, ref ReadArgs a, ref ReadLength n)
			=> br.ReadByte() == 0 && CheckHash(br, ref a, ref n);
		/// <summary>
		/// Returns the result of hash check.
		/// </summary>
		private static bool CheckHash(BinaryReader br, ref ReadArgs a, ref ReadLength n)
		{
			// The stored byte is hashSize - 4, so 0 means a 4-byte hash. With size 4, st = 6: one
			// marker byte, one size byte and four hash bytes come before the body.
			var size = br.ReadByte() + 4;
			var st = size + 2;
			// The file must hold more than the header, so an empty body fails here.
			if (n.len > st)
			{
				// Same key rule as Write: crossUseID if given, else the file's name from GetName
				// plus Sett.AppID. Without crossUseID, a renamed file no longer passes this check.
				var b = Str.ToBytes(Str.IsEmpty(a.crossUseID) ? GetName(a.file) + Sett.AppID : a.crossUseID);
				// Reads the stored hash, then every remaining byte, and compares against a keyed
				// hash of the same length computed over those bytes.
				if (Data.IsEqual(br.ReadBytes(size), B2.Get(size, br.ReadBytes(n.len - st), b)))
				{
					// Reading the body for the hash used up the stream, so the position is moved
					// back to the first body byte before the content is parsed.
					br.BaseStream.Position = st;
					n.len -= st;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns an empty <see cref="BinaryReader"/> when read operation fails, <br/>
		/// file version test fails or encryption test failure.<br/>
		/// Helper method to avoid usage of goto.
		/// </summary>
		private static BinaryReader ReadContent(BinaryReader br, out int v, ref ReadArgs a, ref ReadLength n)
		{
			// The next two body bytes are the file version and the EncryptionType written by
			// Write.
			v = br.ReadByte();
			var type = br.ReadByte();
			// Rejects a version above maxVersion, or a type byte at or above the number of
			// EncryptionType values.
			if (v > a.maxVersion || type > Enum.GetValues(typeof(EncryptionType)).Length - 1)
			{
				v = EmptyFile;
				SayVersionIssue("File format issue:", ref a);
				return Data.BR();
			}

			var t = (EncryptionType)type;
			// Unencrypted: the rest of the body is the payload.
			if (t == EncryptionType.None)
				return Data.BR(br.ReadBytes(n.len - 2));
			// Unsafe is decrypted with no integrity check, so a wrong key is not detected here.
			if (t == EncryptionType.Unsafe)
			{
				// The key is the explicit key; if that is null and crossUseID is set, the bytes of
				// crossUseID are used instead. This matches Write.
				byte[] k = a.key == null && Str.NotEmpty(a.crossUseID) ? Str.ToBytes(a.crossUseID) : a.key;
				return Data.BR(Data.Decrypt(br.ReadBytes(n.len - 2), k));
			}
			else
			{
				byte[] k = a.key == null && Str.NotEmpty(a.crossUseID) ? Str.ToBytes(a.crossUseID) : a.key;
				// Other encryption types store an 8-byte hash of the plain data before the
				// ciphertext. A wrong key or damaged data fails the comparison below.
				var hash = br.ReadBytes(8);
				var data = br.ReadBytes(n.len - 10);
				// SafeText uses the text variant of the decryption, and each other type reaching
				// here uses Decrypt.
				var decr = t == EncryptionType.SafeText ? Data.DecryptText(data, k) : Data.Decrypt(data, k);
				if (Data.IsEqual(hash, B2.Get(decr, 8), 8))
					return Data.BR(decr);
				v = FailedToDecryptFile;
				Say(a.silent, Get("File decryption failed:") + Str.NL + a.file, true, true, false);
				return Data.BR();
			}
		}
		#endregion
		#endregion		
		#endregion
		#region TEXT READER
		#region AS INLINE METHODS
		/// <summary>
		/// Text overloads delegate to StreamReader and read all of it only when Data.HasData says
		/// the reader has content; otherwise they give Str.Empty. The bool result is StreamReader's
		/// success flag.
		/// </summary>
		public static bool ReadText(string file, out string text, bool silent = false)
		{
			using var r = StreamReader(file, out var success, silent);
			text = Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
			return success;
		}
		public static bool ReadText(string file, out string text, Encoding enc, bool silent = false)
		{
			using var r = StreamReader(file, out var success, enc, silent);
			text = Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
			return success;
		}
		public static bool ReadText(string file, out bool exists, out string text, bool silent = false)
		{
			using var r = StreamReader(file, out var success, out exists, silent);
			text = Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
			return success;
		}
		public static bool ReadText(string file, out bool exists, out string text, Encoding enc, bool silent = false)
		{
			using var r = StreamReader(file, out var success, out exists, enc, silent);
			text = Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
			return success;
		}
		public static string ReadText(string file, bool silent = false)
		{
			using var r = StreamReader(file, silent);
			return Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
		}
		public static string ReadText(string file, Encoding enc, bool silent = false)
		{
			using var r = StreamReader(file, enc, silent);
			return Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
		}
		public static string ReadText(string file, out bool success, bool silent = false)
		{
			using var r = StreamReader(file, out success, silent);
			return Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
		}
		public static string ReadText(string file, out bool success, Encoding enc, bool silent = false)
		{
			using var r = StreamReader(file, out success, enc, silent);
			return Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
		}
		public static string ReadText(string file, out bool success, out bool exists, bool silent = false)
		{
			using var r = StreamReader(file, out success, out exists, silent);
			return Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
		}
		public static string ReadText(string file, out bool success, out bool exists, Encoding enc, bool silent = false)
		{
			using var r = StreamReader(file, out success, out exists, enc, silent);
			return Data.HasData(r) ? r.ReadToEnd() : Str.Empty;
		}				
		#endregion
		#endregion
		#region DATA READER
		/// <summary>
		/// Returns an empty byte[0] if failed.
		/// </summary>
		public static byte[] ReadData(string file, bool silent = false)
		{
			// Same retry flow as the readers, but returns the raw bytes; an empty array means
			// missing, empty or given up.
			int t = 9;
			while (true)
				try
				{
					if (Files.Missing(file))
						return new byte[0];
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return new byte[0];
						return r.ReadBytes(len);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return new byte[0]; }
		}
		/// <summary>
		/// Returns an empty byte[0] if failed.
		/// </summary>
		public static byte[] ReadData(Uri fileURL, out long len, bool silent = false)
		{
			// No retry counter. Each failure goes straight to the silent check or the user prompt,
			// so a silent call fails on its first error.
			while (true)
				try
				{
					// Downloads the whole response into memory; len is the number of bytes
					// received.
					using (var r = WebRequest.Create(fileURL).GetResponse().GetResponseStream())
					{
						var b = Data.ToArray(r);
						len = b.Length;
						return b;
					}
				}
				catch (Exception e) { if (silent || Cancel(e)) { len = 0; return new byte[0]; } }
		}
		/// <summary>
		/// Returns an empty byte[0] if failed.
		/// </summary>
		public static byte[] ReadData(string file, out bool exists, bool silent = false)
		{
			// exists is false only when the file is missing. Errors and empty files leave it true.
			int t = 9;
			exists = true;
			while (true)
				try
				{
					if (Files.Missing(file))
					{
						exists = false;
						return new byte[0];
					}
					using (var r = Files.BR(file))
					{
						var len = (int)r.BaseStream.Length;
						if (len <= 0)
							return new byte[0];
						return r.ReadBytes(len);
					}
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return new byte[0]; }
		}
		#endregion
		#region FILE WRITER
		/// <summary>
		/// <b>Make sure you delete the IPC file, if you are using this method to create a file and then check for its existance to perform an action dynamically.<br/>
		/// <see cref="IPC.SkipFile(string)"/> is for creation purpose only.
		/// </b>
		/// </summary>
		public static bool WriteFile(string file, bool silent = false)
		{
			// Creates an empty file, or truncates an existing one through File.Create, and makes
			// the directory first if needed.
			var t = 9;
			while (true)
				try
				{
					var dir = GetDir(file);
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);
					using (var s = File.Create(file))
						return true;
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return false; }
		}		
		public static bool WriteIpc(string id, bool silent = false) => WriteFile(IPC.GetFile(id, false), silent);
		public static bool WriteIpcGlobal(string id, bool silent = false) => WriteFile(IPC.GetFile(id, true), silent);
		public static bool WriteIpc(string id, string text, bool silent = false) => WriteData(Str.ToBytes(text), IPC.GetFile(id, false), silent);
		public static bool WriteIpcGlobal(string id, string text, bool silent = false) => WriteData(Str.ToBytes(text), IPC.GetFile(id, true), silent);
		/// <summary>
		/// Writes silently and shows its own message instead. With empty text it only creates the
		/// file and reports failure only if failureMessage is given; with text, a failed write
		/// shows failureMessage or, if that is empty, the text itself.
		/// </summary>
		public static bool WriteIpcSay(string id, string text, string failureMessage = null)
		{
			bool b;
			if (Str.IsEmpty(text))
			{
				b = WriteFile(IPC.GetFile(id, false), true);
				if (!b && Str.NotEmpty(failureMessage))
					Say(failureMessage, false, true, false);
			}
			else
			{
				b = WriteData(Str.ToBytes(text), IPC.GetFile(id, false), true);
				if (!b)
					Say(Str.IsEmpty(failureMessage) ? text : failureMessage, false, true, false);
			}
			return b;
		}
		public static bool WriteIpcSayGlobal(string id, string text, string failureMessage = null)
		{
			bool b;
			if (Str.IsEmpty(text))
			{
				b = WriteFile(IPC.GetFile(id, true), true);
				if (!b && Str.NotEmpty(failureMessage))
					Say(failureMessage, false, true, false);
			}
			else
			{
				b = WriteData(Str.ToBytes(text), IPC.GetFile(id, true), true);
				if (!b)
					Say(Str.IsEmpty(failureMessage) ? text : failureMessage, false, true, false);
			}
			return b;
		}
		/// <summary>
		/// Stores an 8-byte hash and a version byte in a framed .dat next to the text file. SR
		/// reads this back and checks it against the text file.
		/// </summary>
		public static bool WriteHash(string textFile, byte[] eightByteB2Hash, int textFileVersion = default, bool silent = false)
		{
			using var bw = Data.BW;
			return Write(bw, () =>
			{
				bw.Write(eightByteB2Hash);
				bw.Write((byte)textFileVersion);
			}, ReplaceExt(textFile, "dat"), default, silent, hashSize: 4);
		}
		public static bool WriteBW(BinaryWriter bw, string file, bool silent = false, bool append = false) => WriteData(Data.ToArray(bw), file, silent, append);
		public static bool WriteSW(StreamWriter sw, string file, bool silent = false, bool append = false) => WriteData(Data.ToArray(sw), file, silent, append);
		public static bool WriteText(string text, string file, bool silent = false, bool append = false) => WriteData(Str.ToBytes(text), file, silent, append);
		/// <summary>
		/// Creates the directory if needed, then writes or appends the bytes, with the usual ten
		/// attempts.
		/// </summary>
		public static bool WriteData(byte[] data, string file, bool silent = false, bool append = false)
		{
			int t = 9;
			while (true)
				try
				{
					var dir = GetDir(file);
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);
					using (var w = Files.BW(file, append))
						w.Write(data);
					return true;
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) return false; }
		}
		/// <param name="crossUseID">If this is <b>not</b> empty, then the file will not be needing a name to read the data within.</param>
		public static bool Write(BinaryWriter writer, MethodInvoker work, string file, bool noIPC, int fileVersion = default,
			bool silent = false, byte hashSize = 4, string crossUseID = null,
			EncryptionType encr = EncryptionType.None, byte[] key = null, bool lockFile = false)
		{
			// Runs the caller's work, which fills writer with the payload. If it throws, nothing
			// is written.
			try { work(); }
			catch (Exception e) { SayDataProcessingIssue(silent, e, file); return false; }
			using var bw = Data.BW;

			// Snapshot of the payload. The writer's stream is then rewritten below with the body
			// header.
			var b = Data.ToArray(writer);
			// Local function that captures b. It runs after b has been reassigned to the fully
			// framed bytes, so it compares the final file image. Paths for which
			// Paths.NameEquals(GetDir(file), "IPC") is true are always rewritten.
			bool isSameData()
			{
				if (Paths.NameEquals(GetDir(file), "IPC"))
					return false;
				try
				{
					var len = b.Length;
					// If anything throws while checking, the local function returns false and the
					// file is written as usual.
					if (File.Exists(file) && new FileInfo(file).Length == len && Data.IsEqual(File.ReadAllBytes(file), b, len))
						return true;
				}
				catch { }
				return false;
			}

			// Rewinds and writes marker 0, the version and the type over the start of the stream,
			// followed by the payload. The result is longer than the snapshot, so every old byte
			// is overwritten.
			writer.BaseStream.Position = 0;
			writer.Write(default(byte));
			writer.Write((byte)fileVersion);

			if (encr == EncryptionType.None)
			{
				writer.Write((byte)encr);

				writer.Write(b);
			}
			else
			{
				writer.Write((byte)encr);

				// Every type except None and Unsafe adds an 8-byte hash of the plain payload,
				// which ReadContent checks after decrypting.
				if (encr != EncryptionType.Unsafe)
					writer.Write(B2.Get(b, 8));

				var k = key == null && Str.NotEmpty(crossUseID) ? Str.ToBytes(crossUseID) : key;

				writer.Write(encr == EncryptionType.SafeText ? Data.EncryptText(b, k) : Data.Encrypt(b, k));
			}

			// Body bytes: marker, version, type, then the payload (and for checked types, the hash
			// and ciphertext).
			b = Data.ToArray(writer);

			bw.Write(default(byte));
			// The hash length is clamped to 4–64 and stored as hashSize - 4, so it fits the size
			// byte that CheckHash adds 4 back to. Example: 100 becomes 64 and is stored as 60.
			if (hashSize > 64)
				hashSize = 64;
			else if (hashSize < 4)
				hashSize = 4;
			bw.Write((byte)(hashSize - 4));

			// The hash key must match CheckHash: crossUseID, or the file name plus Sett.AppID.
			var c = Str.ToBytes(Str.IsEmpty(crossUseID) ? GetName(file) + Sett.AppID : crossUseID);
			bw.Write(B2.Get(hashSize, b, c));
			bw.Write(b);

			b = Data.ToArray(bw);
			// If the file already holds the same bytes, nothing is written and the call reports
			// success.
			if (isSameData())
				return true;

			int t = 9;
			while (true)
			{
				try
				{
					var dir = GetDir(file);
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);

					// The path is given to IPC.SkipFile before writing when noIPC is set.
					if (noIPC)
						IPC.SkipFile(file);

					// With lockFile, the writer stays open after the write and is reused by later
					// writes to the same path. DeleteLockedFile or DisposeLockedFiles releases it.
					if (lockFile)
					lock (L)
					{
						// The lock is held from lookup to the end of the write, so two threads
						// locking the same new path at once open one writer, and no delete can
						// come between.
						BinaryWriter w;
						int i = LockedFiles.IndexOf(file);
						if (i < 0)
						{
							w = Files.BW(file, false);
							LockedFiles.Add(file);
							LockedWriters.Add(w);
						}
						else
							w = LockedWriters[i];
						// Overwrites from the start, then cuts the stream to the new length.
						// Example: after 100 bytes, a 60-byte write would otherwise leave the last
						// 40 old bytes in place.
						w.BaseStream.Position = 0;
						w.Write(b);
						w.BaseStream.SetLength(b.Length);
					}
					else
						using (var w = Files.BW(file, false))
							w.Write(b);
					return true;
				}
				catch (Exception e) {
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) break; }
			}
			return false;
		}
		/// <param name="crossUseID">If this is <b>not</b> empty, then the file will not be needing a name to read the data within.</param>
		public static bool Write(BinaryWriter writer, MethodInvoker work, string file, int fileVersion = default,
			bool silent = false, byte hashSize = 4, string crossUseID = null,
			EncryptionType encr = EncryptionType.None, byte[] key = null, bool lockFile = false)
		=> Write(writer, work, file, false, fileVersion, silent, hashSize, crossUseID, encr, key, lockFile);
		/// <summary>
		/// Returns false when creation should be skipped. Every type except None first skips when
		/// the file itself exists, and then applies its own extra test.
		/// </summary>
		private static bool CanCreateFile(string file, SkipPathType skip = SkipPathType.File, string skipPath = null)
		{
			if (skip != SkipPathType.None && Files.Is(file))
				return false;
			if (skip == SkipPathType.SomeFile)
			{
				if (Str.NotEmpty(skipPath) && Files.Is(skipPath))
					return false;
			}
			else if (skip == SkipPathType.SettFile)
			{
				if (Str.NotEmpty(skipPath))
				{
					if (Files.Is(Sett.File(skipPath, false, default)))
						return false;
				}
				else
				{
					// Without skipPath, a name starting with Str.US is tested against the settings
					// file (SettFile) or sibling file (FileInDir) named without that first
					// character.
					var n = GetName(file);
					if (n.StartsWith(Str.US) && Files.Is(Sett.File(n.Substring(1), false, false)))
						return false;
				}
			}
			else if (skip == SkipPathType.FileInDir)
			{
				if (Str.NotEmpty(skipPath))
				{
					if (Files.Is(GetDir(file) + Str.DS + skipPath))
						return false;
				}
				else
				{
					var n = GetName(file);
					if (n.StartsWith(Str.US) && Files.Is(GetDir(file) + Str.DS + n.Substring(1)))
						return false;
				}
			}
			else if (skip == SkipPathType.Dir)
			{
				// Dir skips whenever the file's directory exists, even if the file does not.
				if (Folders.Is(GetDir(file)))
					return false;
			}
			else if (skip == SkipPathType.SomeDir)
			{
				if (Folders.Is(skipPath))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true both when it creates the file and when CanCreateFile says to skip, so true
		/// does not mean a file was made.
		/// </summary>
		public static bool CreateFile(string file, SkipPathType skip = SkipPathType.File, string skipPath = null, bool silent = false)
		{
			var t = 9;
			while (true)
				try
				{
					if (CanCreateFile(file, skip, skipPath))
					{
						// CreateDirectory also succeeds when the directory already exists.
						Directory.CreateDirectory(GetDir(file));
						using (var s = File.Create(file)) { }
					}
					return true;
				}
				catch (Exception e)
				{
					if (t-- > 0) Th.Wait(100);
					else if (silent || Cancel(e)) break;
				}
			return false;
		}
		/// <summary>
		/// Stops at the first file that fails, and later files are not attempted.
		/// </summary>
		public static bool CreateFiles(SkipPathType skip, string skipPath, bool silent, params string[] files)
		{
			for (int i = 0, len = files.Length; i < len; i++)
				if (!CreateFile(files[i], skip, skipPath, silent))
					return false;
			return true;
		}
		/// <summary>
		/// Delete this file if it exists. Otherwise return true.
		/// </summary>
		public static bool DeleteFile(string file, bool silent = false)
		{
			// On failure, if the user chooses to retry, the method calls itself without silent, so
			// each later failure asks again.
			try
			{
				if (File.Exists(file))
					File.Delete(file);
			}
			catch (Exception e) { if (silent || Cancel(e)) return false; return DeleteFile(file); }
			return true;
		}
		/// <inheritdoc cref="WriteData(byte[], string, bool, bool)"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		public static bool WriteDataCon(byte[] data, string file, SkipPathType skip = SkipPathType.File, string skipPath = null)
		{
			// A skipped write leaves WriteCondition unchanged, so it still counts as success.
			if (WriteCondition)
				if (CanCreateFile(file, skip, skipPath))
					WriteCondition = WriteData(data, file, true);
			return WriteCondition;
		}
		/// <inheritdoc cref="WriteText(string, string, bool, bool)"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		public static bool WriteTextCon(string text, string file, SkipPathType skip = SkipPathType.File, string skipPath = null)
		{
			if (WriteCondition)
				if (CanCreateFile(file, skip, skipPath))
					WriteCondition = WriteText(text, file, true);
			return WriteCondition;
		}
		/// <inheritdoc cref="WriteText(string, string, bool, bool)"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		/// <inheritdoc cref="Sett.File(string, bool, bool)"/>
		public static bool WriteSettTextCon(string text, string settFileName, SkipPathType skip = SkipPathType.File, string skipPath = null)
		{
			if (WriteCondition)
			{
				// The settings path is built before CanCreateFile, so the skip rules apply to the
				// resolved file.
				var file = Sett.File(settFileName, false, default);
				if (CanCreateFile(file, skip, skipPath))
					WriteCondition = WriteText(text, file, true);
			}
			return WriteCondition;
		}
		/// <inheritdoc cref="CreateFile(string, SkipPathType, string, bool)"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		public static bool CreateFileCon(string file, SkipPathType skip = SkipPathType.File, string skipPath = null)
		{
			if (WriteCondition)
				WriteCondition = CreateFile(file, skip, skipPath, true);
			return WriteCondition;
		}
		/// <inheritdoc cref="CreateFiles(SkipPathType, string, bool, string[])"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		public static bool CreateFilesCon(params string[] filePaths) => CreateFilesCon(null, SkipPathType.File, filePaths);
		/// <inheritdoc cref="CreateFiles(SkipPathType, string, bool, string[])"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		public static bool CreateFilesCon(SkipPathType skip, params string[] filePaths) => CreateFilesCon(null, skip, filePaths);
		/// <inheritdoc cref="CreateFiles(SkipPathType, string, bool, string[])"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		public static bool CreateFilesCon(string skipPath, SkipPathType skip, params string[] filePaths)
		{
			// The loop stops as soon as one creation fails and leaves WriteCondition false.
			if (WriteCondition)
				foreach (var f in filePaths)
				{
					if (!WriteCondition)
						break;
					WriteCondition = CreateFile(f, skip, skipPath, true);
				}
			return WriteCondition;
		}
		/// <inheritdoc cref="CreateFile(string, SkipPathType, string, bool)"/>
		/// <remarks>Conditional, meaning if <see cref="WriteCondition"/> is <b>false</b>, nothing will happen.</remarks>
		/// <inheritdoc cref="Sett.File(string, bool, bool)"/>
		public static bool CreateSettFileCon(string settFileName, SkipPathType skip = SkipPathType.File, string skipPath = null)
		{
			if (WriteCondition)
				WriteCondition = CreateFile(Sett.File(settFileName, false, default), skip, skipPath, true);
			return WriteCondition;
		}
		/// <inheritdoc cref="CreateFilesCon(SkipPathType, string[])"/>
		public static bool CreateIpcFilesCon(params string[] ipcPelriMex)
		{			
			// IDs are turned into local IPC paths (false) and created with the plain File skip
			// rule.
			if (WriteCondition)
				foreach (var f in ipcPelriMex)
				{
					if (!WriteCondition)
						break;
					WriteCondition = CreateFile(IPC.GetFile(f, false), SkipPathType.File, null, true);
				}
			return WriteCondition;
		}
		/// <inheritdoc cref="CreateFilesCon(SkipPathType, string[])"/>
		public static bool CreateIpcFilesGlobalCon(params string[] ipcPelriMex)
		{
			if (WriteCondition)
				foreach (var f in ipcPelriMex)
				{
					if (!WriteCondition)
						break;
					WriteCondition = CreateFile(IPC.GetFile(f, true), SkipPathType.File, null, true);
				}
			return WriteCondition;
		}
		#endregion
	}
}
