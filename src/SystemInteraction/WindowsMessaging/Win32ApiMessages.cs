/*
 * Declares user32 calls for finding a window and sending it a WM_COPYDATA block, plus the payload
 * struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.SystemInteraction.WindowsMessaging
{
	/// <summary>
	/// Window messaging functions of user32.
	/// </summary>
	public static class Win32ApiMessages
	{
		public const int WM_COPYDATA = 0x004A;
		public const uint MSGFLT_ADD = 1;

		/// <summary>
		/// The data a WM_COPYDATA message carries.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			/// <summary>
			/// Byte count of the buffer at lpData.
			/// </summary>
			public int cbData;
			public IntPtr lpData;
		}

		/// <summary>
		/// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error after a
		/// false result.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool ChangeWindowMessageFilter(uint message, uint dwFlag);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
