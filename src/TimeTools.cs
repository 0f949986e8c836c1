using System;

public static class TimeTools
{
	// Unix epoch milliseconds (the unit of every server timestamp).
	public static long UtcNow()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
