using System;
using System.IO;
using System.Security.Cryptography;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Security
{
	/// <summary>
	/// Hybrid encryption: a fresh Rijndael key encrypts the data and RSA encrypts that key. The
	/// output layout is [4-byte key length][4-byte IV length][encrypted key][IV][ciphertext].
	/// </summary>
	public static class CryptoSecurity
	{
		/// <summary>
		/// A 256-bit block is Rijndael rather than AES, whose block is fixed at 128 bits. The IV
		/// length follows the block size, 256 / 8 = 32 bytes. Encrypt and Decrypt must share these
		/// values.
		/// </summary>
		private const int BlockSize = 256;
		private const int KeySize = 256;
		private const CipherMode Mode = CipherMode.CBC;

		#region Encrypt and Decrypt

		public static System.IO.Stream Decrypt(System.IO.Stream encryptedData, System.IO.Stream privateKeyStream)
		{
			// Read the private key
			string privateKeyPem;
			using (var sr = new StreamReader(privateKeyStream))
			{
				privateKeyPem = sr.ReadToEnd();
			}

			// Read the public/private keypair
			var RSA = new RSACryptoServiceProvider();
			// The stream must hold RSA key XML including the private parameters, as written by
			// ToXmlString(true).
			RSA.FromXmlString(privateKeyPem);

			var RM = new RijndaelManaged()
			{
				KeySize = KeySize,
				BlockSize = BlockSize,
				Mode = Mode
			};

			// Initialize stuffs
			ICryptoTransform AESDecryptor = null;
			var dataLen = 0;
			byte[] encryptedBytes = null;

			// Try to read the file (it should be a CryptoSecurity file [AESKEY_len][AESIV_len][AESKEY][AESIV][DATA])
			using (var br = new BinaryReader(encryptedData))
			{
				var keyLen = br.ReadInt32(); // First 4 bytes are the encrypted AES key length (Should be 256 bytes) 
				var ivLen = br.ReadInt32(); // Seccond 4 bytes are the encrypted AES IV length (Should be 16 bytes)

				var encKey = br.ReadBytes(keyLen);
				var encIV = br.ReadBytes(ivLen);

				// false selects PKCS#1 v1.5 padding, which must match the call in Encrypt.
				var aesKey = RSA.Decrypt(encKey, false);

				AESDecryptor = RM.CreateDecryptor(aesKey, encIV);

				// The ciphertext length is what remains after the two 4-byte prefixes and the key
				// and IV, e.g. 1000 - 256 - 32 - 8 = 704. This assumes encryptedData is seekable
				// and was read from its start.
				dataLen = (int)(encryptedData.Length - keyLen - ivLen - 8);
				encryptedBytes = br.ReadBytes(dataLen);

				// Closing the reader also closes encryptedData, so the caller's stream cannot be
				// used afterwards.
				br.Close();
			}

			// Read the data into the decrypter stream
			var decryptedStream = new MemoryStream();
			var cryptoStream = new CryptoStream(decryptedStream, AESDecryptor, CryptoStreamMode.Write);
			cryptoStream.Write(encryptedBytes, 0, dataLen);
			// With the default PKCS7 padding, a wrong key or corrupted data usually surfaces here
			// as a CryptographicException.
			cryptoStream.FlushFinalBlock();

			// Rewind the decrypted stream before returning it to the caller
			decryptedStream.Position = 0;

			return decryptedStream;
		}

		/// <summary>
		/// Opens the named key container and creates a new key pair in it if none exists. true
		/// exports the private parameters.
		/// </summary>
		public static string GetPrivateKey(string containerName)
		{
			var cspp = new CspParameters
			{
				KeyContainerName = containerName
			};

			var RSA = new RSACryptoServiceProvider(cspp);
			var keypair = RSA.ToXmlString(true);
			return keypair;
		}

		public static string GetPublicKey(string containerName)
		{
			var cspp = new CspParameters
			{
				KeyContainerName = containerName
			};

			var RSA = new RSACryptoServiceProvider(cspp);
			var keypair = RSA.ToXmlString(false);
			return keypair;
		}

		public static void DeleteKey(string containerName)
		{
			var cspp = new CspParameters
			{
				KeyContainerName = containerName
			};

			// Clearing with PersistKeyInCsp set to false removes the container from the key store.
			var RSA = new RSACryptoServiceProvider(cspp)
			{
				PersistKeyInCsp = false
			};

			RSA.Clear();
		}

		public static System.IO.Stream Encrypt(System.IO.Stream dataStreamToEncrypt, System.IO.Stream publicKeyStream)
		{
			// Read the public key
			var publicKeyPem = "";
			using (var sr = new StreamReader(publicKeyStream))
			{
				publicKeyPem = sr.ReadToEnd();
			}

			// Initialize the RSA algorithm
			var RSA = new RSACryptoServiceProvider();
			RSA.FromXmlString(publicKeyPem);
			var RM = new RijndaelManaged()
			{
				KeySize = KeySize,
				BlockSize = BlockSize,
				Mode = Mode
			};
			// Reading RM.Key generates a random key. The RSA output is as long as the modulus,
			// e.g. 256 bytes for a 2048-bit key.
			var encKey = RSA.Encrypt(RM.Key, false);

			// Set up the output stream (Structure: [AESKEY_len][AESIV_len][AESKEY][AESIV][DATA])
			var outputStream = new MemoryStream();

			// These prefixes are read back by Decrypt with ReadInt32 before it reads the key and
			// IV.
			outputStream.Write(BitConverter.GetBytes(encKey.Length), 0, 4); // Save the length of the encrypted key
			outputStream.Write(BitConverter.GetBytes(RM.IV.Length), 0, 4); // Save the length of the encrypted IV

			outputStream.Write(encKey, 0, encKey.Length);
			// The IV is stored in clear; only the Rijndael key goes through RSA.
			outputStream.Write(RM.IV, 0, RM.IV.Length);


			var cryptoStream = new CryptoStream(outputStream, RM.CreateEncryptor(), CryptoStreamMode.Write);

			// Encrypt the data stream
			// This encrypts the entire stream rather than chunking it
			var dataStreamLength = dataStreamToEncrypt.Length;
			// The whole stream is read into a single byte array, so its length must fit in an int.
			if (dataStreamLength > int.MaxValue)
			{
				throw new NotSupportedException("Encrypting very large data streams not currently supported.");
			}

			using (BinaryReader br = new BinaryReader(dataStreamToEncrypt))
			{
				byte[] dataBlock = br.ReadBytes((int)dataStreamLength);
				cryptoStream.Write(dataBlock, 0, (int)dataStreamLength);
				// Closing the reader also closes dataStreamToEncrypt.
				br.Close();
			}

			cryptoStream.FlushFinalBlock();
			// The output stream is left open and rewound; the caller owns it.
			outputStream.Position = 0;

			return outputStream;
		}
		#endregion
	}
}
