// Stand-in for the Redis client class the level editor uses, handed on to StackExchange.Redis; the address comes from the REDIS_ADDRESS setting before the host written in the code.
using System;
using StackExchange.Redis;

public class Redis : IDisposable
{
    private readonly ConnectionMultiplexer connection;

    public Redis(string host)
    {
        connection = ConnectionMultiplexer.Connect(Environment.GetEnvironmentVariable("REDIS_ADDRESS") ?? host);
    }

    public void Set(string key, byte[] value)
    {
        connection.GetDatabase().StringSet(key, value);
    }

    // The value stored under the key (null: none).
    public byte[] Get(string key)
    {
        return connection.GetDatabase().StringGet(key);
    }

    public void Dispose()
    {
        connection.Dispose();
    }
}
