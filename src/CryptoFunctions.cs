using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

// Functions used to encrypt and decrypt data.
public static class CryptoFunctions
{
	// Number of bits in encryption keys, for RSA and AES.
	private static readonly int encryptionBitsRSA = 1024;
	private static readonly int encryptionBitsAES = 128;

	// Generates a public/private RSA key pair.
	public static void GenerateRSAKeys(out byte[] publicKey, out byte[] privateKey)
	{
		publicKey = null;
		privateKey = null;
		
		using (RSACryptoServiceProvider cryptoProvider = new RSACryptoServiceProvider(encryptionBitsRSA))
		{
			// Get the public and private keys.
			try
			{
				privateKey = cryptoProvider.ExportCspBlob(true);
				publicKey = cryptoProvider.ExportCspBlob(false);
			}
			finally
			{
				// Security: clear the key information from the persistent store.
				cryptoProvider.PersistKeyInCsp = false;
			}
		} // RSACryptoServiceProvider
	}
	
	// Encrypts data using the public key, using RSA.
	public static byte[] RSAEncryptWithPublicKey(byte[] toEncode, byte[] publicKey)
	{
		byte[] encoded = null;

		using (RSACryptoServiceProvider cryptoProvider = new RSACryptoServiceProvider(encryptionBitsRSA))
		{
			try
			{
				// Import the public key.
				cryptoProvider.ImportCspBlob(publicKey);
				
				// Encrypt.
				encoded = cryptoProvider.Encrypt(toEncode, true);
			}
			finally
			{
				// Security: clear the key information from the persistent store.
				cryptoProvider.PersistKeyInCsp = false;
			}
		}

		return encoded;
	}
	
	// Decrypts data using the private key, using RSA.
	public static byte[] RSADecryptWithPrivateKey(byte[] toDecode, byte[] privateKey)
	{
		byte[] decoded = null;

		using (RSACryptoServiceProvider cryptoProvider = new RSACryptoServiceProvider(encryptionBitsRSA))
		{
			try
			{
				// Import the private key.
				cryptoProvider.ImportCspBlob(privateKey);

				// Decrypt.
				decoded = cryptoProvider.Decrypt(toDecode, true);
			}
			finally
			{
				// Security: clear the key information from the persistent store.
				cryptoProvider.PersistKeyInCsp = false;
			}
		}

		return decoded;
	}
	
	// Encrypts data using, AES, with the given key and IV.
	public static byte[] AESEncryptWithKeyAndIV(byte[] toEncode, byte[] key, byte[] iv)
	{
		byte[] arr;
		
		using (MemoryStream memStream = new MemoryStream())
		{
			using (Rijndael cryptoProvider = Rijndael.Create())
			{
				cryptoProvider.KeySize = encryptionBitsAES;

				using (CryptoStream cryptoStream = new CryptoStream(memStream, cryptoProvider.CreateEncryptor(key, iv), CryptoStreamMode.Write)) 
	            {
	                cryptoStream.Write(toEncode, 0, toEncode.Length);
	                cryptoStream.FlushFinalBlock();
	            }
	        }        
	        
	        arr = memStream.ToArray();
		}
		
		return arr;
	}

	// Decrypts data using, AES, with the given key and IV.
	public static byte[] AESDecryptWithKeyAndIV(byte[] toDecode, byte[] key, byte[] iv)
	{
		byte[] arr;
		
		using (MemoryStream memStream = new MemoryStream())
		{
			using (Rijndael cryptoProvider = Rijndael.Create())
			{
				cryptoProvider.KeySize = encryptionBitsAES;

				using (CryptoStream cryptoStream = new CryptoStream(memStream, cryptoProvider.CreateDecryptor(key, iv), CryptoStreamMode.Write)) 
	            {
	                cryptoStream.Write(toDecode, 0, toDecode.Length);
	                cryptoStream.FlushFinalBlock();
	            }
	        }        
	        
	        arr = memStream.ToArray();
		}
		
		return arr;
	}

	public static void GenerateAESKeyAndIV(out byte[] aesKey, out byte[] aesIV)
	{
		aesKey = null;
		aesIV = null;
		
		using (Rijndael cryptoProvider = Rijndael.Create())
		{
			cryptoProvider.KeySize = encryptionBitsAES;
			cryptoProvider.GenerateKey();
			cryptoProvider.GenerateIV();
			aesKey = cryptoProvider.Key;
			aesIV = cryptoProvider.IV;
		}
	}
	
	public static byte[] CombineByteArrays(byte[] first, byte[] second)
	{
		byte[] arr = new byte[first.Length + second.Length];
        Buffer.BlockCopy(first, 0, arr, 0, first.Length);
        Buffer.BlockCopy(second, 0, arr, first.Length, second.Length);
        return arr;
	}
	
	public static byte[] GetFirstHalfOf(byte[] array)
	{
		int halfLength = array.Length / 2;
		
		byte[] half = new byte[halfLength];
		Buffer.BlockCopy(array, 0, half, 0, halfLength);
		return half;
	}
	
	public static byte[] GetSecondHalfOf(byte[] array)
	{
		int halfLength = array.Length / 2;
		
		byte[] half = new byte[halfLength];
		Buffer.BlockCopy(array, halfLength, half, 0, halfLength);
		return half;
	}
}
