using Konscious.Security.Cryptography;

namespace PELRIMEX.Hash
{
	/// <summary>
	/// BLAKE2b hashes of 4..64 bytes, plain or keyed. A key longer than 64 bytes is hashed down to
	/// 64 bytes first, since BLAKE2b takes no longer key.
	/// </summary>
	public static class B2
	{
		public static byte[] Get(byte[] data, int size) => Get(size, data, null);

		public static byte[] Get(int size, byte[] data, byte[] key)
		{
			if (key != null && key.Length > 64)
				key = Get(key, 64);
			// The package takes the hash size in bits.
			using var h = new HMACBlake2B(key, size * 8);
			return h.ComputeHash(data);
		}
	}
}
