/*
 * A first-in, first-out queue of cached presentation steps; GetNextAnimation takes the oldest
 * step, or null when the queue is empty.
 */
using System.Collections.Generic;

public class BufferManager
{
	public static BufferManager instance = new BufferManager();
	public static List<Cache> bufferList = new List<Cache>();

	public static void Add(Cache cache)
	{
		bufferList.Add(cache);
	}

	public Cache GetNextAnimation()
	{
		if (bufferList.Count == 0)
		{
			return null;
		}

		Cache cache = bufferList[0];
		bufferList.RemoveAt(0);
		return cache;
	}
}
