using System;
using System.Runtime.InteropServices;

namespace RalneTor.Common
{
	/// <summary>
	/// RtlMoveMemory between a structure and unmanaged memory, done with Marshal.
	/// </summary>
	public static class Kernel32
	{
		public static void RtlMoveMemory<T>(ref T destination, IntPtr source, int length) where T : struct
		{
			destination = (T)Marshal.PtrToStructure(source, typeof(T));
		}

		public static void RtlMoveMemory<T>(IntPtr destination, ref T source, int length) where T : struct
		{
			Marshal.StructureToPtr(source, destination, false);
		}
	}
}
