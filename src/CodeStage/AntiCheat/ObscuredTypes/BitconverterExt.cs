/*
 * Converts a decimal to a 16-byte array and back by splitting it into the four Int32 values from
 * Decimal.GetBits and writing each one with BitConverter, so ToDecimal reverses GetBytes when both
 * run with the same byte order.
 */
namespace CodeStage.AntiCheat.ObscuredTypes
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Add missing extensions for Bitconverter, which lacks a double equivalent for decimal (GetBytes(decimal val) and ToDecimal(byte[] bytes))
	/// </summary>
	internal class BitconverterExt
	{
		public static byte[] GetBytes (decimal dec)
		{
			//the decimal is broken down into a 4 element array
			Int32[] arrInt = Decimal.GetBits (dec);
			//a list to store the 16 bytes of the decimal
			List<byte> bytelist = new List<byte>();
			foreach (int i in arrInt) {
				bytelist.AddRange(BitConverter.GetBytes(i));
			}
			
			//return the byte array
			return bytelist.ToArray();
		}
		
		public static decimal ToDecimal (byte[] bytes)
		{
			//check there are enough bytes
			if (bytes.Length != 16)
				throw new Exception("[ACTk] A decimal must be created from exactly 16 bytes");
			
			//a decimal uses four ints, convert to and return
			Int32[] Ints = new Int32[4];
			// Reads the ints at offsets 0, 4, 8 and 12, the same order GetBytes wrote them, so the
			// array passed to the decimal constructor matches GetBits.
			for (int i = 0; i <= 15; i+= 4)
				Ints[i/4] = BitConverter.ToInt32(bytes, i);
			
			//return the decimal
			return new decimal(Ints);
		}
	}
}
