using System.Linq;
using System.Security.Cryptography;
using System.Text;
using briraTix.Dalnodex.Environment;

namespace briraTix.Dalnodex.Utilities
{
	/// <summary>
	/// AES encryption of downloaded song files; the key is derived from the SongFileKey setting and
	/// the random IV is stored in front of the encrypted bytes.
	/// </summary>
	public static class InMemorySecureFile
	{
		public static byte[] EncryptFile(byte[] file)
		{
			using (Aes aes = CreateAes())
			{
				aes.GenerateIV();
				return aes.IV.Concat(aes.EncryptCbc(file, aes.IV)).ToArray();
			}
		}

		public static byte[] DecryptFile(byte[] encryptedFile)
		{
			using (Aes aes = CreateAes())
			{
				return aes.DecryptCbc(encryptedFile.Skip(16).ToArray(), encryptedFile.Take(16).ToArray());
			}
		}

		private static Aes CreateAes()
		{
			Aes aes = Aes.Create();
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(EnvironmentVariables.SongFileKey));
			return aes;
		}
	}
}
