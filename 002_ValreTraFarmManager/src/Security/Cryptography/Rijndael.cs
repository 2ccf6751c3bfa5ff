using System;
using ValreTra.FarmManager.Core.Security.Cryptography;

namespace ValreTra.FarmManager.Security.Cryptography
{
	public static class Rijndael
	{
		static IRijndael rijndael;
		
		/// <summary>
		/// Must run before any Encrypt or Decrypt; a type that does not implement IRijndael is
		/// rejected here.
		/// </summary>
		public static void SetType(Type type)
		{
			rijndael = Activator.CreateInstance(type) as IRijndael;

			if(rijndael == null)
				throw new Exception("type does not implement IRijndael");
		}

		/// <summary>
		/// All parameters are forwarded unchanged. Decryption needs the same pass phrase, salt,
		/// hash algorithm, iteration count, init vector and key size that were used to encrypt.
		/// </summary>
		public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
		{
			return rijndael.Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
		}

		/// <summary>
		/// Encrypts the plain text.
		/// </summary>
		/// <param name="plainText">Plain text.</param>
		/// <param name="passPhrase">Seed value used for encrypting the data.</param>
		/// <param name="saltValue">Seed value used to increase key entropy.</param>
		/// <param name="initVector">Seed value initialising the encryption engine.</param>
		public static string Encrypt(string plainText, string passPhrase, string saltValue, string initVector)
		{
			// The hash algorithm, iteration count and key size are left to the IRijndael
			// implementation, so text encrypted here must be decrypted with the four-argument
			// Decrypt.
			return rijndael.Encrypt(plainText, passPhrase, saltValue, initVector);
		}

		/// <summary>
		/// Decrypts the cipher text.
		/// </summary>
		/// <param name="cipherText">Cipher text.</param>
		/// <param name="passPhrase">Seed value used for encrypting the data.</param>
		/// <param name="saltValue">Seed value used to increase key entropy.</param>
		/// <param name="initVector">Seed value initialising the encryption engine.</param>
		public static string Decrypt (string cipherText, string passPhrase, string saltValue, string initVector)
		{
			return rijndael.Decrypt(cipherText, passPhrase, saltValue, initVector);
		}

		public static string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
		{
			return rijndael.Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
		}
	}
}
