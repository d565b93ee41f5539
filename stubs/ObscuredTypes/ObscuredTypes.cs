// Stand-in for CodeStage Anti-Cheat Toolkit obscured types (ObscuredInt, ObscuredFloat): values kept XOR-encoded, converting implicitly to and from int/float.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        private static int nextKey = Environment.TickCount;
        private readonly int key;
        private readonly int hidden;

        private ObscuredInt(int value)
        {
            key = ++nextKey;
            hidden = value ^ key;
        }

        public int GetDecrypted() => hidden ^ key;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.GetDecrypted();

        public override bool Equals(object obj) => obj is ObscuredInt other && GetDecrypted() == other.GetDecrypted();
        public override int GetHashCode() => GetDecrypted().GetHashCode();
        public override string ToString() => GetDecrypted().ToString();
    }

    public struct ObscuredFloat
    {
        private static int nextKey = Environment.TickCount;
        private readonly int key;
        private readonly int hidden;

        private ObscuredFloat(float value)
        {
            key = ++nextKey;
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public float GetDecrypted() => BitConverter.Int32BitsToSingle(hidden ^ key);

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value.GetDecrypted();

        public override bool Equals(object obj) => obj is ObscuredFloat other && GetDecrypted().Equals(other.GetDecrypted());
        public override int GetHashCode() => GetDecrypted().GetHashCode();
        public override string ToString() => GetDecrypted().ToString();
    }
}
