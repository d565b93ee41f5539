/*
 * Plain serializable value type that packs four named bytes, b1 to b4, into four bytes.
 */
#region
using System;
#endregion

namespace CodeStage.AntiCheat.Common
{
	/// <summary>
	/// <para>Represents an ordered collection of 4 byte values, packed into 4-byte structure.</para>
	/// <para>Used as a storage for small byte arrays without memory alignment overhead.</para>
	/// </summary>
	[Serializable]
	public struct ACTkByte4
    {
        /// <summary>
        /// Fields are public and writable, so callers set and read each byte directly.
        /// </summary>
        public byte b1;
        public byte b2;
        public byte b3;
        public byte b4;
	}
}
