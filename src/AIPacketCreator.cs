/*
 * Encodes AI enemy packets into BSON and decodes them back. CreateAIPacketBSON wraps the bytes
 * from AIPacketBase.IntoByteArray. LoadAIPacketBSON reads the same 14-byte header (8-byte
 * timestamp, 4-byte enemy id, 2-byte command), then switches on the command to rebuild the
 * matching packet type from its payload. All numbers are little-endian: the InsertToByteArray
 * overloads write the low byte first, and the ByteArrayTo readers walk from the highest byte down.
 * Floats travel as fixed-point ints scaled by 256, and strings as two bytes per UTF-16 code unit,
 * with their length sent separately.
 */
using Kernys.Bson;

public static class AIPacketCreator
{
    private const int FIXED_SHIFT = 8;

    /// <summary>
    /// The BSON holds a constant ID field and the raw packet bytes. Each call serializes again, so
    /// the packet's serverTimeStamp is overwritten with the current UTC ticks.
    /// </summary>
    public static Kernys.Bson.BSONObject CreateAIPacketBSON(AIPacketBase packetToPackAsBSON)
    {
        return new Kernys.Bson.BSONObject() { { "ID", "AI" }, { NetStrings.AIEnemyData, packetToPackAsBSON.IntoByteArray() } };
    }

    /// <summary>
    /// Returns null with commandType None when the key is missing or the data is under 14 bytes. It
    /// returns null with END_OF_ENUM for an unknown command, and null with the parsed command when
    /// a payload fails its size check, so callers must test the returned packet and not just
    /// commandType.
    /// </summary>
    public static AIPacketBase LoadAIPacketBSON(Kernys.Bson.BSONObject aiPacketBSON, out AICommand commandType)
    {

        commandType = AICommand.None;
        if (aiPacketBSON.ContainsKey(NetStrings.AIEnemyData))
        {
            Kernys.Bson.BSONValue bBinaryValue = aiPacketBSON[NetStrings.AIEnemyData];
            // Expects the value to be stored as binary, as CreateAIPacketBSON stores it.
            byte[] rawData = bBinaryValue.binaryValue;

            if (rawData.Length >= 14) //14 is the absolute minimum size
            {
                int loadFromIndex = 0;
                // The three header reads move loadFromIndex to 14, where every payload begins.
                long serverTimeStamp = ByteArrayToLong(rawData, ref loadFromIndex);
                int enemyID = ByteArrayToInt(rawData, ref loadFromIndex);
                commandType = (AICommand)( ByteArrayToShort(rawData, ref loadFromIndex) );

                AIPacketBase packetBase = null;

                switch (commandType)
                {

                    case AICommand.Spawn:

                        // Spawn has a fixed 35-byte payload (8 timestamp + 2 type + 1 direction +
                        // five 4-byte floats + 4 parent id), so the whole packet must be exactly
                        // 49 bytes.
                        if (rawData.Length == 49)
                        {
                            long behaviorTimestampInTicks = ByteArrayToLong(rawData, ref loadFromIndex);
                            AIEnemyType enemyType = (AIEnemyType)ByteArrayToShort(rawData, ref loadFromIndex);
                            // Direction is a single raw byte, because AIPacketSpawn writes it
                            // without a helper.
                            AIEnemyDirection direction = (AIEnemyDirection)rawData[loadFromIndex++];
                            float spawnX = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float spawnY = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float velocityX = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float velocityY = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float totalMoveDistance = ByteArrayToFloat(rawData, ref loadFromIndex);
                            int parentID = ByteArrayToInt(rawData, ref loadFromIndex);

                            packetBase = new AIPacketSpawn(enemyID, behaviorTimestampInTicks, enemyType, direction, spawnX, spawnY,
                                velocityX, velocityY, totalMoveDistance, parentID);
                            // The header timestamp decoded above replaces whatever value the
                            // constructor left.
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }
                        break;

                    case AICommand.SpawnWithParameters:
                        // Uses the Spawn field layout, followed by a parameter count byte, that
                        // many floats and a trailing 2-byte behavior type.
                        if(rawData.Length >= 56)
                        {
                            long behaviorTimestampInTicks = ByteArrayToLong(rawData, ref loadFromIndex);
                            AIEnemyType enemyType = (AIEnemyType)ByteArrayToShort(rawData, ref loadFromIndex);
                            AIEnemyDirection direction = (AIEnemyDirection)rawData[loadFromIndex++];
                            float spawnX = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float spawnY = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float velocityX = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float velocityY = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float totalMoveDistance = ByteArrayToFloat(rawData, ref loadFromIndex);
                            int parentID = ByteArrayToInt(rawData, ref loadFromIndex);
                            byte numParameters = rawData[loadFromIndex++];
                            // The index is 50 here, so 3 parameters need 3*4+2 = 14 more bytes, 64
                            // in all. Shorter data leaves the switch with packetBase still null.
                            if (rawData.Length - loadFromIndex < numParameters * 4 + 2)
                            {
                                break;
                            }
                            float[] parameters = new float[numParameters];
                            for (int i = 0; i < numParameters; i++)
                            {
                                parameters[i] = ByteArrayToFloat(rawData, ref loadFromIndex);
                            }

                            short behaviorType = ByteArrayToShort(rawData, ref loadFromIndex);

                            packetBase = new AIPacketSpawnWithParameters(enemyID, behaviorTimestampInTicks, enemyType, direction, spawnX, spawnY,
                                velocityX, velocityY, totalMoveDistance, parentID, behaviorType, parameters);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }
                        break;

                    case AICommand.Sync:
                        // Layout: 2-byte behavior type, count byte, x and y, then count floats.
                        if(rawData.Length >= 24) //24 is the minimum possible size
                        {
                            AIBehaviorType behaviorType = (AIBehaviorType) ByteArrayToShort(rawData, ref loadFromIndex);
                            byte numParams = rawData[loadFromIndex++];
                            // The index is 17 here, so x, y and n parameters need 8+4n bytes. With
                            // 2 parameters the packet must be at least 33 bytes.
                            if (rawData.Length - loadFromIndex < 8 + numParams * 4)
                            {
                                break;
                            }
                            float x = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float y = ByteArrayToFloat(rawData, ref loadFromIndex);
                            float[] parameters = new float[numParams];

                            for (int i = 0; i < numParams; i++)
                            {
                                parameters[i] = ByteArrayToFloat(rawData, ref loadFromIndex);
                            }

                            packetBase = new AIPacketSync(enemyID, behaviorType, x, y, parameters);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }
                        break;

                    case AICommand.Death:
                        // Death carries no payload, only the header.
                        if(rawData.Length == 14) //Absolute size
                        {
                            packetBase = new AIPacketDeath(enemyID);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }
                        break;

                    case AICommand.UpdateBehaviorType:

                        // An 8-byte behavior timestamp plus a 2-byte behavior type gives 14+8+2 =
                        // 24.
                        if(rawData.Length == 24)//Absolute size
                        {
                            long behaviorTimestampInTicks = ByteArrayToLong(rawData, ref loadFromIndex);
                            short behaviorType = ByteArrayToShort(rawData, ref loadFromIndex);
                            packetBase = new AIPacketBehaviorTypeUpdate(enemyID, behaviorTimestampInTicks, behaviorType);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }

                        break;

                    case AICommand.UpdateBehaviorParameters:

                        // The count byte sits at index 14 and the floats start at 15. Two
                        // parameters need 8 bytes after it, 23 in all.
                        if (rawData.Length >= 19) //Minimal possible size
                        {
                            byte numParams = rawData[loadFromIndex++];
                            if (rawData.Length - loadFromIndex < numParams * 4)
                            {
                                break;
                            }
                            float[] parameters = new float[numParams];

                            for (int i = 0; i < numParams; i++)
                            {
                                parameters[i] = ByteArrayToFloat(rawData, ref loadFromIndex);
                            }

                            packetBase = new AIPacketBehaviorParameterUpdate(enemyID, parameters);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }
                        break;

                    case AICommand.UpdateBehaviorTypeAndParameters:

                        // Layout: 8-byte timestamp, count byte, floats, then a 2-byte behavior
                        // type after the parameters.
                        if (rawData.Length >= 28)
                        {
                            long behaviorTimestampInTicks = ByteArrayToLong(rawData, ref loadFromIndex);
                            byte numParams = rawData[loadFromIndex++];
                            // The index is 23 after the count, so 1 parameter plus the behavior
                            // type needs 6 bytes, 29 in all.
                            if (rawData.Length - loadFromIndex < numParams * 4 + 2)
                            {
                                break;
                            }
                            float[] parameters = new float[numParams];

                            for (int i = 0; i < numParams; i++)
                            {
                                parameters[i] = ByteArrayToFloat(rawData, ref loadFromIndex);
                            }

                            short behaviorType = ByteArrayToShort(rawData, ref loadFromIndex);

                            packetBase = new AIPacketBehaviorTypeAndParameterUpdate(enemyID, behaviorTimestampInTicks, parameters, behaviorType);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }

                        break;
                    case AICommand.UpdateBehaviorStartTime:
                        // Only an 8-byte start time follows the header: 14+8 = 22.
                        if (rawData.Length == 22)
                        {
                            long startTimeToSync = ByteArrayToLong(rawData, ref loadFromIndex);

                            packetBase = new AIPacketBehaviorStartTimeSync(enemyID, startTimeToSync);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }

                        break;

                    case AICommand.UpdateTargetPlayer:
                        // A length byte gives the name's character count, and each character takes
                        // 2 bytes. A 5-character name therefore needs 10 bytes after index 15, 25
                        // in all, and a zero length produces a null name.
                        if(rawData.Length >= 15)
                        {
                            byte playerNameLength = rawData[loadFromIndex++];
                            if (rawData.Length - loadFromIndex < playerNameLength * 2)
                            {
                                break;
                            }
                            string playerName = ByteArrayToString(rawData, playerNameLength, ref loadFromIndex);

                            packetBase = new AIPacketTargetPlayerSync(enemyID, playerName);
                            packetBase.serverTimeStamp = serverTimeStamp;
                        }
                        break;

                    default:
                        // Unknown commands are reported as END_OF_ENUM, which keeps them apart
                        // from a missing or too-short packet (None).
                        commandType = AICommand.END_OF_ENUM;
                        break;
                }

                return packetBase;
            }
        }

        return null;
    }

    /// <summary>
    /// Scales by 256 and truncates toward zero, giving a precision of 1/256: 1.3 becomes 332 (from
    /// 332.8) and decodes as 1.296875. Values beyond about plus or minus 8.39 million do not fit in
    /// the int. The assignment to original changes only the local copy.
    /// </summary>
    public static int FloatToFixedInt(float original)
    {
        return (int)(original *= 256);
    }

    public static float FixedIntToFloat(int original)
    {
        // Dividing by 256.0f rather than 256 keeps the fraction, so 384 gives 1.5.
        return original / 256.0f;
    }

    /// <summary>
    /// Reads two bytes little-endian: the loop starts at the high byte, index+1, and shifts it up
    /// before adding the low byte, so the bytes 0x34, 0x12 give 0x1234. The caller must make sure
    /// index+1 is in range. The index advances by 2.
    /// </summary>
    public static short ByteArrayToShort(byte[] rawData, ref int index)
    {
        short transformedValue = 0;
        for (int i = index + 1; i >= index; i--) { transformedValue = (short)((transformedValue << 8) + rawData[i]); }
        index += 2;
        return transformedValue;
    }

    /// <summary>
    /// Reads four bytes the same way. In default unchecked arithmetic a set top bit shifts into the
    /// sign, so negative ints written by InsertToByteArray read back unchanged.
    /// </summary>
    public static int ByteArrayToInt(byte[] rawData, ref int index)
    {
        int transformedValue = 0;
        for (int i = index + 3; i >= index; i--) { transformedValue = (transformedValue << 8) + rawData[i]; }
        index += 4;
        return transformedValue;
    }

    /// <summary>
    /// Eight-byte form, used for tick timestamps. The index advances by 8.
    /// </summary>
    public static long ByteArrayToLong(byte[] rawData, ref int index)
    {
        long transformedValue = 0;
        for (int i = index + 7; i >= index; i--) { transformedValue = (transformedValue << 8) + rawData[i]; }
        index += 8;
        return transformedValue;
    }

    /// <summary>
    /// Reads the same four bytes as ByteArrayToInt and converts them from fixed point. The result
    /// is the written float truncated toward zero to a multiple of 1/256.
    /// </summary>
    public static float ByteArrayToFloat(byte[] rawData, ref int index)
    {
        int transformedValue = 0;
        for (int i = index + 3; i >= index; i--) { transformedValue = (transformedValue << 8) + rawData[i]; }
        index += 4;
        return FixedIntToFloat(transformedValue);
    }

    /// <summary>
    /// Decodes stringLength characters, each stored as two bytes with the low byte first. A zero
    /// length returns null without advancing the index. Callers must already have checked that
    /// 2*stringLength bytes remain.
    /// </summary>
    public static string ByteArrayToString(byte[] rawData, int stringLength, ref int index)
    {
        if(stringLength > 0)
        {
            
            char[] chararray = new char[stringLength];
            for (int i = 0; i < chararray.Length; i++)
            {
                int temp = 0;
                for (int j = index + 1; j >= index; j--) { temp = (temp << 8) + rawData[j]; }

                
                index += 2;
                chararray[i] = ((char)temp);
            }
            return new string(chararray);
        }

        return null;
    }

    /// <summary>
    /// Writes the low byte first: the shift by i*8 followed by the byte cast keeps one byte per
    /// step, so 0x1234 is stored as 0x34, 0x12.
    /// </summary>
    public static void InsertToByteArray(short value, ref int index, ref byte[] rawData)
    {

        for (int i = 0; i < 2; ++i) rawData[index++] = (byte)(value >> i * 8);
    }

    /// <summary>
    /// Four-byte form. Negative values are written as their two's-complement bytes.
    /// </summary>
    public static void InsertToByteArray(int value, ref int index, ref byte[] rawData)
    {

        for (int i = 0; i < 4; ++i) rawData[index++] = (byte)(value >> i * 8);
    }

    /// <summary>
    /// Eight-byte form, used for tick timestamps.
    /// </summary>
    public static void InsertToByteArray(long value, ref int index, ref byte[] rawData)
    {

        for (int i = 0; i < 8; ++i) rawData[index++] = (byte)(value >> i * 8);
    }

    /// <summary>
    /// Converts to fixed point first, so 2.4 is stored as 614 and read back as 2.3984375.
    /// </summary>
    public static void InsertToByteArray(float value, ref int index, ref byte[] rawData)
    {
        int fixedInt = FloatToFixedInt(value);
        for (int i = 0; i < 4; ++i) rawData[index++] = (byte)(fixedInt >> i * 8);
    }

    /// <summary>
    /// Writes only the characters, two bytes each, with no length prefix. Callers must write the
    /// length themselves and size the array for 2*Length bytes. A null string writes nothing.
    /// </summary>
    public static void InsertToByteArray(string value, ref int index, ref byte[] rawData)
    {
        if (value != null)
        {
            for (int i = 0; i < value.Length; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    rawData[index++] = (byte)(value[i] >> j * 8);
                }
            }
        }
    }


}
