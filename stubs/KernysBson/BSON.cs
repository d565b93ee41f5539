// Stand-in for Kernys.Bson (BSONValue, BSONObject, BSONArray, SimpleBSON); the bytes are real BSON, written and read by MongoDB.Bson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace Kernys.Bson
{
    public class BSONValue
    {
        public enum ValueType { Double, String, Array, Binary, Boolean, UTCDateTime, None, Int32, Int64, Object }

        private readonly ValueType mValueType;
        private readonly double _double;
        private readonly string _string;
        private readonly byte[] _binary;
        private readonly bool _bool;
        private readonly DateTime _dateTime;
        private readonly int _int32;
        private readonly long _int64;

        protected BSONValue(ValueType valueType) { mValueType = valueType; }
        public BSONValue() : this(ValueType.None) { }
        public BSONValue(double v) : this(ValueType.Double) { _double = v; }
        public BSONValue(string v) : this(ValueType.String) { _string = v; }
        public BSONValue(byte[] v) : this(ValueType.Binary) { _binary = v; }
        public BSONValue(bool v) : this(ValueType.Boolean) { _bool = v; }
        public BSONValue(DateTime v) : this(ValueType.UTCDateTime) { _dateTime = v; }
        public BSONValue(int v) : this(ValueType.Int32) { _int32 = v; }
        public BSONValue(long v) : this(ValueType.Int64) { _int64 = v; }

        public ValueType valueType => mValueType;

        public virtual BSONValue this[string key]
        {
            get => throw new InvalidOperationException("BSON " + mValueType + " has no keys");
            set => throw new InvalidOperationException("BSON " + mValueType + " has no keys");
        }

        public double doubleValue => mValueType switch
        {
            ValueType.Double => _double,
            ValueType.Int32 => _int32,
            ValueType.Int64 => _int64,
            _ => throw Mismatch(ValueType.Double)
        };

        public int int32Value => mValueType switch
        {
            ValueType.Int32 => _int32,
            ValueType.Int64 => (int)_int64,
            ValueType.Double => (int)_double,
            _ => throw Mismatch(ValueType.Int32)
        };

        public long int64Value => mValueType switch
        {
            ValueType.Int64 => _int64,
            ValueType.Int32 => _int32,
            ValueType.Double => (long)_double,
            _ => throw Mismatch(ValueType.Int64)
        };

        public string stringValue => mValueType == ValueType.String ? _string : throw Mismatch(ValueType.String);
        public byte[] binaryValue => mValueType == ValueType.Binary ? _binary : throw Mismatch(ValueType.Binary);
        public bool boolValue => mValueType == ValueType.Boolean ? _bool : throw Mismatch(ValueType.Boolean);
        public DateTime dateTimeValue => mValueType == ValueType.UTCDateTime ? _dateTime : throw Mismatch(ValueType.UTCDateTime);

        public List<int> int32ListValue
        {
            get
            {
                BSONArray array = AsArray();
                List<int> list = new List<int>(array.Count);
                foreach (BSONValue v in array) list.Add(v.int32Value);
                return list;
            }
        }

        public List<string> stringListValue
        {
            get
            {
                BSONArray array = AsArray();
                List<string> list = new List<string>(array.Count);
                foreach (BSONValue v in array) list.Add(v.stringValue);
                return list;
            }
        }

        private BSONArray AsArray() => this as BSONArray ?? throw Mismatch(ValueType.Array);

        private InvalidCastException Mismatch(ValueType wanted) =>
            new InvalidCastException("BSON value is " + mValueType + ", not " + wanted);

        public override string ToString() => mValueType switch
        {
            ValueType.Double => _double.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ValueType.String => _string,
            ValueType.Binary => "binary[" + _binary.Length + "]",
            ValueType.Boolean => _bool.ToString(),
            ValueType.UTCDateTime => _dateTime.ToString("o"),
            ValueType.Int32 => _int32.ToString(),
            ValueType.Int64 => _int64.ToString(),
            _ => mValueType.ToString()
        };

        public static implicit operator BSONValue(double v) => new BSONValue(v);
        public static implicit operator BSONValue(int v) => new BSONValue(v);
        public static implicit operator BSONValue(long v) => new BSONValue(v);
        public static implicit operator BSONValue(byte[] v) => new BSONValue(v);
        public static implicit operator BSONValue(DateTime v) => new BSONValue(v);
        public static implicit operator BSONValue(string v) => new BSONValue(v);
        public static implicit operator BSONValue(bool v) => new BSONValue(v);
        public static implicit operator BSONValue(List<int> v)
        {
            BSONArray array = new BSONArray();
            foreach (int i in v) array.Add(i);
            return array;
        }
        public static implicit operator BSONValue(List<string> v)
        {
            BSONArray array = new BSONArray();
            foreach (string s in v) array.Add(s);
            return array;
        }

        public static implicit operator double(BSONValue v) => v.doubleValue;
        public static implicit operator float(BSONValue v) => (float)v.doubleValue;
        public static implicit operator int(BSONValue v) => v.int32Value;
        public static implicit operator long(BSONValue v) => v.int64Value;
        public static implicit operator byte[](BSONValue v) => v.binaryValue;
        public static implicit operator DateTime(BSONValue v) => v.dateTimeValue;
        public static implicit operator string(BSONValue v) => v.stringValue;
        public static implicit operator bool(BSONValue v) => v.boolValue;
        public static implicit operator List<int>(BSONValue v) => v.int32ListValue;
        public static implicit operator List<string>(BSONValue v) => v.stringListValue;
    }

    public class BSONObject : BSONValue, IEnumerable<KeyValuePair<string, BSONValue>>
    {
        private readonly Dictionary<string, BSONValue> mMap = new Dictionary<string, BSONValue>();

        public BSONObject() : base(ValueType.Object) { }

        public ICollection<string> Keys => mMap.Keys;
        public int Count => mMap.Count;

        public override BSONValue this[string key]
        {
            get => mMap[key];
            set => mMap[key] = value;
        }

        public bool ContainsKey(string key) => mMap.ContainsKey(key);
        public void Add(string key, BSONValue value) => mMap.Add(key, value);
        public bool Remove(string key) => mMap.Remove(key);

        public IEnumerator<KeyValuePair<string, BSONValue>> GetEnumerator() => mMap.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BSONArray : BSONValue, IEnumerable<BSONValue>
    {
        private readonly List<BSONValue> mList = new List<BSONValue>();

        public BSONArray() : base(ValueType.Array) { }

        public int Count => mList.Count;

        public BSONValue this[int index]
        {
            get => mList[index];
            set => mList[index] = value;
        }

        public void Add(BSONValue value) => mList.Add(value);

        public void Clear() => mList.Clear();

        public IEnumerator<BSONValue> GetEnumerator() => mList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class SimpleBSON
    {
        public static BSONObject Load(byte[] buf)
        {
            using BsonBinaryReader reader = new BsonBinaryReader(new MemoryStream(buf));
            BsonDocument doc = BsonSerializer.Deserialize<BsonDocument>(reader);
            return (BSONObject)FromBson(doc);
        }

        public static byte[] Dump(BSONObject obj)
        {
            MemoryStream stream = new MemoryStream();
            using (BsonBinaryWriter writer = new BsonBinaryWriter(stream))
                BsonSerializer.Serialize(writer, (BsonDocument)ToBson(obj));
            return stream.ToArray();
        }

        private static BsonValue ToBson(BSONValue v)
        {
            switch (v.valueType)
            {
                case BSONValue.ValueType.Object:
                    BsonDocument doc = new BsonDocument();
                    foreach (KeyValuePair<string, BSONValue> pair in (BSONObject)v) doc.Add(pair.Key, ToBson(pair.Value));
                    return doc;
                case BSONValue.ValueType.Array:
                    BsonArray array = new BsonArray();
                    foreach (BSONValue item in (BSONArray)v) array.Add(ToBson(item));
                    return array;
                case BSONValue.ValueType.Double: return new BsonDouble(v.doubleValue);
                case BSONValue.ValueType.String: return new BsonString(v.stringValue);
                case BSONValue.ValueType.Binary: return new BsonBinaryData(v.binaryValue);
                case BSONValue.ValueType.Boolean: return (BsonBoolean)v.boolValue;
                case BSONValue.ValueType.UTCDateTime:
                    // a time without a kind is taken as UTC, not as this machine's local time
                    DateTime time = v.dateTimeValue;
                    return new BsonDateTime(time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time);
                case BSONValue.ValueType.Int32: return new BsonInt32(v.int32Value);
                case BSONValue.ValueType.Int64: return new BsonInt64(v.int64Value);
                default: return BsonNull.Value;
            }
        }

        private static BSONValue FromBson(BsonValue v)
        {
            switch (v.BsonType)
            {
                case BsonType.Document:
                    BSONObject obj = new BSONObject();
                    foreach (BsonElement e in v.AsBsonDocument) obj[e.Name] = FromBson(e.Value);
                    return obj;
                case BsonType.Array:
                    BSONArray array = new BSONArray();
                    foreach (BsonValue item in v.AsBsonArray) array.Add(FromBson(item));
                    return array;
                case BsonType.Double: return new BSONValue(v.AsDouble);
                case BsonType.String: return new BSONValue(v.AsString);
                case BsonType.Binary: return new BSONValue(v.AsBsonBinaryData.Bytes);
                case BsonType.Boolean: return new BSONValue(v.AsBoolean);
                case BsonType.DateTime: return new BSONValue(v.ToUniversalTime());
                case BsonType.Int32: return new BSONValue(v.AsInt32);
                case BsonType.Int64: return new BSONValue(v.AsInt64);
                default: return new BSONValue();
            }
        }
    }
}
