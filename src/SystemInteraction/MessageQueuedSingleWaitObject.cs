using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.SystemInteraction
{
	/// <summary>
	/// Ersatz für CreateEvent und WaitForSingleObject mit Übernahme von Custom-Messages.
	/// Kann nur für einen einzelnen Thread verwendet werden. Der alte Thread muss hängen,
	/// bevor ein neues Objekt in einem neuen Thread instanziiert wird.
	/// </summary>
	public class MessageQueuedSingleWaitObject
	{
		private struct POINTAPI
		{
			public int x;
			public int y;
		}

		private struct MSG
		{
			// Handles and message parameters are pointer-sized, as in the native MSG.
			public System.IntPtr hwnd;
			public int message;
			public System.IntPtr wParam;
			public System.IntPtr lParam;
			public int time;
			public POINTAPI pt;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetMessage(
			ref MSG lpMsg,
			int hwnd,
			int wMsgFilterMin,
			int wMsgFilterMax);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int DispatchMessage(
			ref MSG lpMsg);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int TranslateMessage(
			ref MSG lpMsg);

		[DllImport("user32", EntryPoint = "PostMessageA")]
		private static extern int PostMessage(
			int hwnd, 
			int wMsg, 
			int wParam,
			int lParam);

		/// <summary>
		/// These fields are static, so only one wait can be active in the process at a time.
		/// </summary>
		private static volatile bool isSet			= false;
		private static volatile int hwnd			= 0;

		/// <summary>
		/// This value marks the DoEvents path, where Set needs no wake-up message.
		/// </summary>
		private const int HWND_BROADCAST	= 65535;
		private const int WM_NULL			= 0;

		/// <summary>
		/// Schaltet das Signal auf gesetzt. 
		/// </summary>
		public static void Set()
		{
			isSet = true;

			if (hwnd != HWND_BROADCAST)
			{
				// The empty WM_NULL message makes the blocked GetMessage return, so the loop can
				// see isSet.
				PostMessage(hwnd, WM_NULL, 0, 0);
			}
		}

		/// <summary>
		/// Wartet auf das Eintreffen des Signals. 
		/// </summary>
		public static void WaitOne()
		{
			// A Set that arrived before WaitOne is kept, so the wait then returns at once; the
			// signal is cleared when the wait ends.
			if (ApplicationExtensions.MainWindow.Handle.ToInt32() > 0)
			{
				hwnd = ApplicationExtensions.MainWindow.Handle.ToInt32();

				MSG msg = new MSG();
				do
				{
					// The first pass works on an empty MSG; isSet is tested after each dispatch so
					// the loop stops once Set has run.
					TranslateMessage(ref msg);
					DispatchMessage(ref msg);

					if (isSet)
					{
						break;
					}
				}while (GetMessage(ref msg, 0, 0, 0) == 1);
			}
			else
			{
				hwnd = HWND_BROADCAST;
				// This loop keeps polling DoEvents without sleeping and returns only after Set is
				// called.
				while (isSet == false)
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}

			isSet = false;
		}

	}
}
