using System;
using System.IO;
using System.Text;
using PELRIMEX.Hash;

namespace PELRIMEX
{
	/// <summary>
	/// Readers and writers over memory, byte comparisons, and the encryption of the data file
	/// format (see EncryptionType).
	/// </summary>
	public static class Data
	{
		/// <summary>
		/// A new writer over an empty memory stream on every read.
		/// </summary>
		public static BinaryWriter BW => new BinaryWriter(new MemoryStream());

		public static BinaryReader BR() => new BinaryReader(new MemoryStream());
		public static BinaryReader BR(byte[] data) => new BinaryReader(new MemoryStream(data));
		public static BinaryReader BR(byte[] data, Encoding enc) => new BinaryReader(new MemoryStream(data), enc);

		public static StreamReader SR() => new StreamReader(new MemoryStream());
		public static StreamReader SR(byte[] data) => new StreamReader(new MemoryStream(data));
		public static StreamReader SR(byte[] data, Encoding enc) => new StreamReader(new MemoryStream(data), enc);

		public static byte[] ToArray(BinaryWriter bw)
		{
			bw.Flush();
			return ToArray(bw.BaseStream);
		}
		public static byte[] ToArray(StreamWriter sw)
		{
			sw.Flush();
			return ToArray(sw.BaseStream);
		}
		/// <summary>
		/// A memory stream gives all its bytes; any other stream is read from where it stands to
		/// its end.
		/// </summary>
		public static byte[] ToArray(Stream s)
		{
			if (s is MemoryStream ms)
				return ms.ToArray();
			using var m = new MemoryStream();
			s.CopyTo(m);
			return m.ToArray();
		}

		public static bool IsEqual(byte[] a, byte[] b) => a.Length == b.Length && IsEqual(a, b, a.Length);
		/// <summary>
		/// Compares the first len bytes; an array shorter than len is never equal.
		/// </summary>
		public static bool IsEqual(byte[] a, byte[] b, int len)
		{
			if (a.Length < len || b.Length < len)
				return false;
			for (int i = 0; i < len; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}

		public static bool HasData(StreamReader sr) => sr != null && !sr.EndOfStream;
		public static bool NotEOS(BinaryReader br) => br.BaseStream.Position < br.BaseStream.Length;
		public static byte[] ToBytes(bool b) => new[] { (byte)(b ? 1 : 0) };

		#region ENCRYPTION
		/// <summary>
		/// XORs data with a key stream made of keyed BLAKE2b blocks of a counter, so the same call
		/// both encrypts and decrypts. Without a key the program's AppID is the key, the one that
		/// Sett.WriteLicense gives and Sett.ReadLicense leaves out.
		/// </summary>
		private static byte[] Xor(byte[] data, byte[] key)
		{
			key ??= Str.ToBytes(Sett.AppID);
			var r = new byte[data.Length];
			byte[] block = null;
			for (int i = 0; i < data.Length; i++)
			{
				if (i % 64 == 0)
					block = B2.Get(64, BitConverter.GetBytes((long)i / 64), key);
				r[i] = (byte)(data[i] ^ block[i % 64]);
			}
			return r;
		}
		public static byte[] Encrypt(byte[] data, byte[] key) => Xor(data, key);
		public static byte[] Decrypt(byte[] data, byte[] key) => Xor(data, key);
		/// <summary>
		/// Encrypts, then writes the result as Base64 text, so it travels as plain text.
		/// </summary>
		public static byte[] EncryptText(byte[] data, byte[] key) => Str.ToBytes(Convert.ToBase64String(Encrypt(data, key)));
		public static byte[] DecryptText(byte[] data, byte[] key) => Decrypt(Convert.FromBase64String(Str.FromBytes(data)), key);
		#endregion
	}
}
