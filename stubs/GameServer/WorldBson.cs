// Stand-in for the game server's world serialisation: a ServerWorld as the document the client's
// World.SetWorldFromBSON reads (WorldName, WorldSizeX/Y, the three layers as little-endian int16 block
// numbers indexed y * WorldSizeX + x, WorldItems with x and y, Collectables, PlantedSeeds,
// StartPoint, SpawnPoint, musicIndex, BackgroundType, RaceScores).
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal static class WorldBson
    {
        public static BSONObject GetWorldAsBSON(ServerWorld world)
        {
            BSONArray items = new BSONArray();
            foreach (KeyValuePair<int, BSONObject> item in world.worldItems)
            {
                item.Value["x"] = item.Key / ServerWorld.Height;
                item.Value["y"] = item.Key % ServerWorld.Height;
                items.Add(item.Value);
            }
            BSONArray seeds = new BSONArray();
            foreach (BSONObject seed in world.seeds.Values)
            {
                seeds.Add(seed);
            }
            BSONArray collectables = new BSONArray();
            foreach (BSONObject collectable in world.collectables)
            {
                collectables.Add(collectable);
            }

            return new BSONObject
            {
                ["WorldName"] = world.name,
                ["WorldSizeX"] = ServerWorld.Width,
                ["WorldSizeY"] = ServerWorld.Height,
                ["WorldLayoutType"] = 0,
                ["BlockLayer"] = LayerToBytes(world.blocks),
                ["BackgroundLayer"] = LayerToBytes(world.backgrounds),
                ["WaterLayer"] = LayerToBytes(world.water),
                ["WorldItems"] = items,
                ["Collectables"] = collectables,
                ["PlantedSeeds"] = seeds,
                ["StartPoint"] = new BSONObject { ["x"] = world.spawnX, ["y"] = world.spawnY },
                ["SpawnPoint"] = new BSONObject { ["x"] = world.spawnX, ["y"] = world.spawnY },
                ["musicIndex"] = world.musicIndex,
                ["BackgroundType"] = world.backgroundType,
                ["RaceScores"] = world.raceScores
            };
        }

        private static byte[] LayerToBytes(int[,] layer)
        {
            byte[] bytes = new byte[ServerWorld.Width * ServerWorld.Height * 2];
            for (int y = 0; y < ServerWorld.Height; y++)
            {
                for (int x = 0; x < ServerWorld.Width; x++)
                {
                    int index = (y * ServerWorld.Width + x) * 2;
                    bytes[index] = (byte)(layer[x, y] & 0xFF);
                    bytes[index + 1] = (byte)((layer[x, y] >> 8) & 0xFF);
                }
            }
            return bytes;
        }
    }
}
