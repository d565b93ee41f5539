/*
 * The server's clock as the client sees it: Get is the local UTC clock plus the offset measured from
 * the last SyncTime reply (the server's time in ticks). A moment can also be kept as a JalvovikTime,
 * which gives its Ticks.
 */
using System;

public class JalvovikTime
{
	private static long offsetTicks = 0;

	private readonly DateTime time;

	private JalvovikTime(DateTime time)
	{
		this.time = time;
	}

	public long Ticks
	{
		get { return time.Ticks; }
	}

	public static implicit operator JalvovikTime(DateTime time)
	{
		return new JalvovikTime(time);
	}

	public static DateTime Get()
	{
		return new DateTime(DateTime.UtcNow.Ticks + offsetTicks);
	}

	public static void SetServerTime(long serverTicks)
	{
		offsetTicks = serverTicks - DateTime.UtcNow.Ticks;
	}
}
