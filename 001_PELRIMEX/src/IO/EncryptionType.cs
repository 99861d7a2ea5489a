namespace PELRIMEX.IO
{
	/// <summary>
	/// How Try.Write stores the payload of a data file; kept as one byte in the file, so the values
	/// run from 0 without gaps.
	/// </summary>
	public enum EncryptionType : byte
	{
		None,
		/// <summary>Encrypted, with no check that it decrypted right.</summary>
		Unsafe,
		/// <summary>Encrypted after an 8-byte hash of the plain data, so a wrong key is noticed.</summary>
		Safe,
		/// <summary>As Safe, with the encrypted part kept as text.</summary>
		SafeText
	}
}
