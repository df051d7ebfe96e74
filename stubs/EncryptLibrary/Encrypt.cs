// Stand-in for the game's encryption library (EncryptLibrary.dll), which is not part of this
// repository. NetworkManager encrypts each request with EncryptText; the server stand-in
// (stubs/GameServer) reads it back with DecryptText. Real AES-256-CBC with a fixed key and IV
// written below, UTF-8 text in, Base64 text out.
using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptLibrary
{
	public static class Encrypt
	{
		// Fixed key (32 bytes) and IV (16 bytes), shared by the game and the server stand-in.
		static readonly byte[] key = Encoding.ASCII.GetBytes("MazeCatStandInKey_0123456789abcd");
		static readonly byte[] iv = Encoding.ASCII.GetBytes("MazeCatStandInIV");

		public static string EncryptText(string plainText)
		{
			if (plainText == null) {
				plainText = string.Empty;
			}
			using (Aes aes = Create()) {
				byte[] data = Encoding.UTF8.GetBytes(plainText);
				byte[] enc = aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
				return Convert.ToBase64String(enc);
			}
		}

		public static string DecryptText(string cipherText)
		{
			if (string.IsNullOrEmpty(cipherText)) {
				return string.Empty;
			}
			using (Aes aes = Create()) {
				byte[] data = Convert.FromBase64String(cipherText);
				byte[] dec = aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
				return Encoding.UTF8.GetString(dec);
			}
		}

		static Aes Create()
		{
			Aes aes = Aes.Create();
			aes.Key = key;
			return aes;
		}
	}
}
