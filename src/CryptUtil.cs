using System;

namespace TORVAVIA
{
	/// <summary>
	/// The trial data is encrypted, and this build has no decoder for it: by the project's rules no
	/// working decoder is written and no plain data is put in its place.
	/// </summary>
	public static class CryptUtil
	{
		public static string Decrypt(byte[] data)
		{
			throw new NotSupportedException("The trial data is encrypted and no decoder ships with this build, so a new game cannot be created.");
		}
	}
}
