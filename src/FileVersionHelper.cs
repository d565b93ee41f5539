/*
 * Hashes files, strings or byte arrays with MD5 into 32-character lower-case hex, and compares a
 * file's hash with an expected value; every path ends in Md5Sum.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Helper functions for checking file versions by checksum.
/// </summary>
public static class FileVersionHelper {

	/// <summary>
	/// returns true if the file exists and its checksum matches the given one
	/// </summary>
	public static bool CompareFileToCheckSum(string filename, string checkSum) {
		if (!File.Exists(filename)) {
			return false;
		}
		// String equality is case-sensitive, so checkSum must be lower-case hex to match.
		return Md5SumFile(filename) == checkSum;
	}

	public static string Md5SumFile(string filename) {
		byte[] fileBytes = File.ReadAllBytes(filename);
		return Md5Sum(fileBytes);
	}

	public static string Md5SumString(string input) {
		// ASCIIEncoding replaces non-ASCII characters with '?' before hashing.
		byte[] inputBytes = new ASCIIEncoding().GetBytes(input);
		return Md5Sum(inputBytes);
	}

	public static string Md5Sum(byte[] inputBytes) {
		byte[] hashBytes = new MD5CryptoServiceProvider().ComputeHash(inputBytes);
		StringBuilder hash = new StringBuilder();
		foreach (byte hashByte in hashBytes) {
			hash.Append(hashByte.ToString("x2"));
		}
		// Two hex digits for each of the 16 digest bytes already give 32 characters.
		return hash.ToString().PadLeft(32, '0');
	}
}
