/*
 * Reads the page size and allocation granularity from the native system info on first use and
 * caches both in volatile statics, where -1 means not yet read. A single GetSystemInfo call fills
 * both caches, so reading one property also primes the other.
 */
using System.Diagnostics.CodeAnalysis;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.Memory
{
	public class SystemUtil
	{
		static volatile int systemPageSize = -1;
		static volatile int systemAllocationGranularity = -1;

		static NativeMethods.SYSTEM_INFO GetSystemInfo()
		{
			NativeMethods.SYSTEM_INFO info;
			NativeMethods.GetSystemInfo(out info);

			systemPageSize = info.dwPageSize;
			systemAllocationGranularity = info.dwAllocationGranularity;

			return info;
		}

		public static int SystemPageSize
		{
			get
			{
				// Threads reading at the same time may each call GetSystemInfo; each call just
				// writes the values again.
				if (systemPageSize == -1)
				{
					return GetSystemInfo().dwPageSize;
				}
				return systemPageSize;
			}
		}

		public static int SystemAllocationGranularity
		{
			get
			{
				if (systemAllocationGranularity == -1)
				{
					return GetSystemInfo().dwAllocationGranularity;
				}
				return systemAllocationGranularity;
			}
		}

	}
}
