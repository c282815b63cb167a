/*
 * Captures a snapshot of memory figures: the system-wide counts come from a native MEMORYSTATUSEX
 * structure, and the current process's counters come from System.Diagnostics.Process. Every stored
 * value is set once in the internal constructor through private setters, so an instance never
 * changes after creation. MemoryUtil's status methods build it from a buffer filled by
 * GlobalMemoryStatusEx. Three derived properties compute the system-wide used amounts as total
 * minus available. ToString renders all figures in mebibytes, adding a managed heap reading taken
 * at formatting time.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Calretec.Imaging.Memory
{
	/// <summary>
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa366770%28v=vs.85%29.aspx
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa366589%28v=vs.85%29.aspx
	/// </summary>
	public sealed class MemoryStatus
	{
		/// <summary>
		/// Percentage of physical memory in use as reported by the OS; ToString prints it with a
		/// percent sign.
		/// </summary>
		private Int32 memoryLoad;
		private Int64 availablePagedMemorySize;
		private Int64 totalPagedMemorySize;
		private Int64 availablePhysicalMemorySize;
		private Int64 totalPhysicalMemorySize;
		private Int64 availableVirtualMemorySize;
		private Int64 totalVirtualMemorySize;

		/// <summary>
		/// Process-level counters, in bytes, copied from the current process at construction.
		/// </summary>
		private Int64 workingSet;
		private Int64 peakWorkingSet;
		private Int64 peakPagedMemorySize;
		private Int64 peakVirtualMemorySize;
		private Int64 pagedMemorySize;
		private Int64 privateMemorySize;
		private Int64 virtualMemorySize;

		/// <summary>
		/// Fills the system figures from the native structure first and the process figures second.
		/// The casts reinterpret the unsigned native byte counts as signed 64-bit values.
		/// </summary>
		internal MemoryStatus(NativeMethods.MEMORYSTATUSEX status)
		{
			TotalVirtualMemorySize = ((Int64)status.ullTotalVirtual);
			AvailablePhysicalMemorySize = ((Int64)status.ullAvailPhys);
			AvailableVirtualMemorySize = ((Int64)status.ullAvailVirtual);
			TotalPhysicalMemorySize = ((Int64)status.ullTotalPhys);
			TotalPagedMemorySize = ((Int64)status.ullTotalPageFile);
			AvailablePagedMemorySize = ((Int64)status.ullAvailPageFile);
			MemoryLoad = status.dwMemoryLoad;

			// The Process object's counters are read at this point, slightly after the system
			// figures, so the two groups are not taken at the exact same instant.
			Process p = Process.GetCurrentProcess();
			WorkingSet = p.WorkingSet64;
			PeakWorkingSet = p.PeakWorkingSet64;
			PeakPagedMemorySize = p.PeakPagedMemorySize64;
			PeakVirtualMemorySize = p.PeakVirtualMemorySize64;
			PagedMemorySize64 = p.PagedMemorySize64;
			PrivateMemorySize64 = p.PrivateMemorySize64;
			VirtualMemorySize64 = p.VirtualMemorySize64;

		}

		public Int32 MemoryLoad
		{
			get
			{
				return this.memoryLoad;
			}
			private set
			{
				this.memoryLoad = value;
			}
		}

		public Int64 AvailablePagedMemorySize
		{
			get
			{
				return this.availablePagedMemorySize;
			}
			private set
			{
				this.availablePagedMemorySize = value;
			}
		}

		public Int64 TotalPagedMemorySize
		{
			get
			{
				return this.totalPagedMemorySize;
			}
			private set
			{
				this.totalPagedMemorySize = value;
			}
		}

		public Int64 AvailablePhysicalMemorySize
		{
			get
			{
				return this.availablePhysicalMemorySize;
			}
			private set
			{
				this.availablePhysicalMemorySize = value;
			}
		}

		public Int64 TotalPhysicalMemorySize
		{
			get
			{
				return this.totalPhysicalMemorySize;
			}
			private set
			{
				this.totalPhysicalMemorySize = value;
			}
		}

		public Int64 AvailableVirtualMemorySize
		{
			get
			{
				return this.availableVirtualMemorySize;
			}
			private set
			{
				this.availableVirtualMemorySize = value;
			}
		}

		public Int64 TotalVirtualMemorySize
		{
			get
			{
				return this.totalVirtualMemorySize;
			}
			private set
			{
				this.totalVirtualMemorySize = value;
			}
		}

		public Int64 WorkingSet
		{
			get
			{
				return this.workingSet;
			}
			private set
			{
				this.workingSet = value;
			}
		}

		public Int64 PeakWorkingSet
		{
			get
			{
				return this.peakWorkingSet;
			}
			private set
			{
				this.peakWorkingSet = value;
			}
		}

		public Int64 PeakPagedMemorySize
		{
			get
			{
				return this.peakPagedMemorySize;
			}
			private set
			{
				this.peakPagedMemorySize = value;
			}
		}

		public Int64 PeakVirtualMemorySize
		{
			get
			{
				return this.peakVirtualMemorySize;
			}
			private set
			{
				this.peakVirtualMemorySize = value;
			}
		}

		/// <summary>
		/// System-wide page file in use, computed on each read. For example, a total of 8192 MiB
		/// with 3072 MiB available gives 5120 MiB. This is not the same as PagedMemorySize64, which
		/// holds the process's own paged memory.
		/// </summary>
		public Int64 PagedMemorySize
		{
			get { return TotalPagedMemorySize - AvailablePagedMemorySize; }
		}

		public Int64 PhysicalMemorySize
		{
			get { return TotalPhysicalMemorySize - AvailablePhysicalMemorySize; }
		}

		public Int64 VirtualMemorySize
		{
			get { return TotalVirtualMemorySize - AvailableVirtualMemorySize; }
		}

		/// <summary>
		/// Process paged memory as copied from Process.PagedMemorySize64, unlike the system-wide
		/// derived PagedMemorySize above.
		/// </summary>
		public Int64 PagedMemorySize64
		{
			get
			{
				return this.pagedMemorySize;
			}
			private set
			{
				this.pagedMemorySize = value;
			}
		}

		public Int64 PrivateMemorySize64
		{
			get
			{
				return this.privateMemorySize;
			}
			private set
			{
				this.privateMemorySize = value;
			}
		}

		public Int64 VirtualMemorySize64
		{
			get
			{
				return this.virtualMemorySize;
			}
			private set
			{
				this.virtualMemorySize = value;
			}
		}

		public override string ToString()
		{
			StringBuilder str = new StringBuilder();
			// Multiplying by this converts bytes to MiB; for example, 2147483648 bytes becomes
			// 2048.00 under the f format.
			double divideBy = 1.0 / (1024.0 * 1024.0);

			str.AppendLine(string.Format("Memory Load: {0:d}%", MemoryLoad));
			// System rows print used, available and total, in that order.
			str.AppendLine(string.Format("System Physical: {0:f}/{1:f}/{2:f}", PhysicalMemorySize * divideBy, AvailablePhysicalMemorySize * divideBy, TotalPhysicalMemorySize * divideBy));
			str.AppendLine(string.Format("System Virtual:  {0:f}/{1:f}/{2:f}", VirtualMemorySize * divideBy, AvailableVirtualMemorySize * divideBy, TotalVirtualMemorySize * divideBy));
			str.AppendLine(string.Format("System Paged:    {0:f}/{1:f}/{2:f}", PagedMemorySize * divideBy, AvailablePagedMemorySize * divideBy, TotalPagedMemorySize * divideBy));

			str.AppendLine("");
			// Process rows print current and peak values; Private shows only the current value
			// because no peak is stored for it.
			str.AppendLine(string.Format("Private:         {0:f}", PrivateMemorySize64 * divideBy));
			str.AppendLine(string.Format("Virtual:         {0:f}/{1:f}", VirtualMemorySize64 * divideBy, PeakVirtualMemorySize * divideBy));
			str.AppendLine(string.Format("Paged:           {0:f}/{1:f}", PagedMemorySize64 * divideBy, PeakPagedMemorySize * divideBy));
			str.AppendLine(string.Format("Physical:        {0:f}/{1:f}", WorkingSet * divideBy, PeakWorkingSet * divideBy));

			// Read when ToString runs, not when the snapshot was taken; false means no collection
			// is forced before measuring.
			str.AppendLine(string.Format("GC Memory:       {0:f}", GC.GetTotalMemory(false) * divideBy));

			return str.ToString();
		}

	}
}
