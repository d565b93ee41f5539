/*
 * A point of the world's map: x counts columns from the left edge, y counts rows from the bottom.
 * It is a mutable value type, so a copy can be changed field by field, and it compares by value,
 * so it can key dictionaries and be found with List.Contains. StoreToBSON writes it into a
 * message under the keys x and y; a list of them goes into BSON as an array of such documents.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace BasicTypes
{
    [Serializable]
    public struct Vector2i : IEquatable<Vector2i>
    {
        public static readonly string xKey = "x";
        public static readonly string yKey = "y";

        public int x;
        public int y;

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2i GetZero()
        {
            return new Vector2i(0, 0);
        }

        public void StoreToBSON(BSONObject bson)
        {
            bson[xKey] = x;
            bson[yKey] = y;
        }

        public static Vector2i GetFromBSON(BSONObject bson)
        {
            return new Vector2i(bson[xKey].int32Value, bson[yKey].int32Value);
        }

        /// <summary>
        /// A list of map points (a small lock's area) as an array of {x, y} documents.
        /// </summary>
        public static BSONArray ListToBSON(List<Vector2i> list)
        {
            BSONArray array = new BSONArray();
            for (int i = 0; i < list.Count; i++)
            {
                BSONObject point = new BSONObject();
                list[i].StoreToBSON(point);
                array.Add(point);
            }
            return array;
        }

        public static List<Vector2i> ListFromBSON(BSONValue value)
        {
            List<Vector2i> list = new List<Vector2i>();
            foreach (BSONValue point in (BSONArray)value)
            {
                list.Add(GetFromBSON((BSONObject)point));
            }
            return list;
        }

        public static Vector2i operator +(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x + b.x, a.y + b.y);
        }

        public static Vector2i operator -(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x - b.x, a.y - b.y);
        }

        public static bool operator ==(Vector2i a, Vector2i b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2i a, Vector2i b)
        {
            return !(a == b);
        }

        public bool Equals(Vector2i other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2i && Equals((Vector2i)obj);
        }

        public override int GetHashCode()
        {
            return (x * 397) ^ y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }
}
