using System;
using System.IO;
using System.Collections.Generic;
using PELRIMEX.Threads;

namespace PELRIMEX.IO
{
	/// <summary>
	/// File helpers. Reads and writes go through Try, so they share its silent and retry
	/// conventions: quiet retries first, then a message unless silent, and false on failure.
	/// </summary>
	public static class Files
	{
		public static bool Is(string file) => File.Exists(file);
		public static bool Missing(string file) => !File.Exists(file);

		/// <summary>
		/// Opens the file for reading; a writer may keep it open meanwhile.
		/// </summary>
		public static BinaryReader BR(string file) => new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
		public static BinaryWriter BW(string file, bool append) => new BinaryWriter(new FileStream(file, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read));

		/// <summary>
		/// Makes an empty file, or empties an existing one, with its folder.
		/// </summary>
		public static bool Create(string file, bool silent = false) => Try.WriteFile(file, silent);
		/// <summary>
		/// An empty file whose appearance is the signal, as IPC uses it.
		/// </summary>
		public static bool Write(string file, bool silent = false) => Try.WriteFile(file, silent);
		/// <summary>
		/// A missing file counts as deleted.
		/// </summary>
		public static bool Delete(string file, bool silent = false) => Try.DeleteFile(file, silent);

		public static bool WriteText(string file, string text, bool skipExisting = false, bool silent = false)
			=> skipExisting && Is(file) || Try.WriteText(text, file, silent);
		public static bool ReadText(string file, out string text, bool silent = false) => Try.ReadText(file, out text, silent);

		/// <summary>
		/// False when the file is missing, unreadable or empty.
		/// </summary>
		public static bool ReadLines(string file, out string[] lines, out int count, bool silent = false, bool remEmpty = false)
		{
			var list = new List<string>();
			using (var r = new StringReader(Try.ReadText(file, silent)))
				for (string l; (l = r.ReadLine()) != null;)
					if (!remEmpty || l.Length > 0)
						list.Add(l);
			lines = list.ToArray();
			return (count = lines.Length) > 0;
		}
		public static bool ReadLine(string file, out string line, bool silent = false)
		{
			var b = ReadLines(file, out var lines, out _, silent);
			line = b ? lines[0] : Str.Empty;
			return b;
		}

		/// <summary>
		/// Moves a file; an existing target is replaced only with overwrite set.
		/// </summary>
		public static bool Move(string from, string to, bool silent = false, bool overwrite = false)
		{
			var t = 9;
			while (true)
				try
				{
					if (overwrite && Is(to))
						File.Delete(to);
					File.Move(from, to);
					return true;
				}
				catch (Exception e)
				{
					if (t-- > 0) Th.Wait(100);
					else if (silent || !Interface.UI.Retry(e.Message, false)) return false;
				}
		}
		/// <summary>
		/// Gives the file a new name in its own folder.
		/// </summary>
		public static bool Rename(string file, string newName, bool silent = false, bool overwrite = false)
			=> Move(file, Paths.GetDirDS(file) + newName, silent, overwrite);

		/// <summary>
		/// Replaces a file made with Data.EncryptText by its decrypted bytes.
		/// </summary>
		public static bool DecryptText(string file, byte[] key, bool silent = false)
		{
			var b = Try.ReadData(file, out var exists, silent);
			if (!exists || b.Length == 0)
				return false;
			try { b = Data.DecryptText(b, key); }
			catch (Exception e) { Interface.UI.Say(silent, e); return false; }
			return Try.WriteData(b, file, silent);
		}
	}
}
