using System;
using System.Runtime.InteropServices;

namespace RalneTor.Common
{
	/// <summary>
	/// Sequential layout keeps the fields in Win32 order (left, top, right, bottom), so the struct
	/// marshals as a native RECT.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		public int x;
		public int y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NMHDR
	{
		public IntPtr hwndFrom;
		public IntPtr idFrom;
		public int code;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NMCUSTOMDRAW
	{
		public NMHDR hdr;
		public int dwDrawStage;
		public IntPtr hdc;
		public RECT rc;
		public IntPtr dwItemSpec;
		public int uItemState;
		public IntPtr lItemlParam;
	}

	/// <summary>
	/// Starts with NMCUSTOMDRAW, which starts with NMHDR, so the same message data can also be read
	/// as either smaller struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NMTVCUSTOMDRAW
	{
		public NMCUSTOMDRAW nmcd;
		public int clrText;
		public int clrTextBk;
		public int iLevel;
	}

	/// <summary>
	/// The ShowWindow commands.
	/// </summary>
	public enum WindowState
	{
		SW_HIDE = 0,
		SW_SHOWNORMAL = 1,
		SW_SHOWMINIMIZED = 2,
		SW_SHOWMAXIMIZED = 3,
		SW_SHOWNOACTIVATE = 4,
		SW_SHOW = 5,
		SW_MINIMIZE = 6,
		SW_SHOWMINNOACTIVE = 7,
		SW_SHOWNA = 8,
		SW_RESTORE = 9
	}

	/// <summary>
	/// The screen edges an application bar docks on.
	/// </summary>
	public enum ABE_FLAGS
	{
		LEFT = 0,
		TOP = 1,
		RIGHT = 2,
		BOTTOM = 3
	}

	public static class MsgParams
	{
		public static int LoWord(int value)
		{
			// The cast to short sign-extends, so negative coordinates survive: for 0x0005FFFE,
			// LoWord gives -2 and HiWord gives 5.
			return (short)(value & 0xFFFF);
		}

		public static int HiWord(int value)
		{
			return (short)((value >> 16) & 0xFFFF);
		}
	}
}
