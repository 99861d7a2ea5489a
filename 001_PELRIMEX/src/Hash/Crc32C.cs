using Force.Crc32;

namespace PELRIMEX.Hash
{
	/// <summary>
	/// CRC-32C checksums, such as the ones stored beside translated texts.
	/// </summary>
	public static class Crc32C
	{
		public static uint Get(byte[] data) => Crc32CAlgorithm.Compute(data);
	}
}
