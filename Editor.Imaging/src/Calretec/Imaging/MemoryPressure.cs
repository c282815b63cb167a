/*
 * Keeps a process-wide estimate of bytes that callers report through Add and Remove, updated with
 * a compare-exchange loop. Add may then force a full collection. It does so only when the estimate
 * is at least 1 MiB and the timing rule in TryCollect allows it. A lock serialises the stopwatch
 * checks so that concurrent Adds agree on whether to collect.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Calretec.Imaging
{
	public static class MemoryPressure
	{
		private static long bytesAllocated = 0;
		private static readonly object collectObject = new object();
		private static Stopwatch sinceLastCollection = Stopwatch.StartNew();
		private static Stopwatch sinceLastMemory = new Stopwatch();

		public static void Add(long bytesAllocated)
		{
			if (bytesAllocated < 0)
			{
				throw new ArgumentOutOfRangeException("bytesAllocated");
			}

			InternalAdd(bytesAllocated);
			TryCollect();
		}

		public static void Remove(long bytesRemoved)
		{
			if (bytesRemoved < 0)
			{
				throw new ArgumentOutOfRangeException("bytesRemoved");
			}

			InternalAdd(-bytesRemoved);
		}

		/// <summary>
		/// Collects when at least 850 ms have passed since the previous Add that reached this
		/// check, or when more than 30 s have passed since the last collection. sinceLastMemory
		/// starts stopped, so the first check sees 0 ms. Adds arriving every 200 ms keep restarting
		/// it, so collection then waits for the 30 s limit.
		/// </summary>
		private static void TryCollect()
		{
			const long PressureLow = 1024 * 1024;

			const long MaxInterval = 30 * 1000;
			const long MinInterval = 850;

			if (bytesAllocated < PressureLow)
			{
				return;
			}

			bool collect = false;

			lock (collectObject)
			{
				if (sinceLastMemory.ElapsedMilliseconds >= MinInterval || sinceLastCollection.ElapsedMilliseconds > MaxInterval)
				{
					sinceLastCollection.Reset();
					sinceLastCollection.Start();
					collect = true;
				}
				sinceLastMemory.Reset();
				sinceLastMemory.Start();
			}

			if (!collect)
			{
				return;
			}

			Collect();
		}

		private static void Collect()
		{
			GC.Collect(2);
		}

		/// <summary>
		/// Retries until no other thread changed the count between the read and the exchange;
		/// Remove passes a negative value through the same loop.
		/// </summary>
		private static void InternalAdd(long add)
		{
			long newAlloc;
			long disableAlloc;
			do
			{
				disableAlloc = bytesAllocated;
				newAlloc = disableAlloc + add;
			}
			while (disableAlloc != Interlocked.CompareExchange(ref bytesAllocated, newAlloc, disableAlloc));
		}
	}
}
