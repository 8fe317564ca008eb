/*
 * Creates a hidden, zero-sized window whose caption is the given title, so a sender can find it
 * with FindWindow. Each WM_COPYDATA the window receives becomes a copy of the payload bytes,
 * handed to the handler delegate. The handler's integer result goes into the message result, which
 * is what the sender's SendMessage call returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Evberen.XO.Utility.SystemInteraction.FunctionCalls;

namespace Evberen.XO.Utility.SystemInteraction.WindowsMessaging
{
	/// <summary>
	/// Receives WM_COPYDATA window messages.
	/// </summary>
	public class CopyDataMessageReceiver : NativeWindow
	{
		#region Fields

		/// <summary>
		/// Declare a delegate to handle a received message.
		/// </summary>
		private readonly CopyDataMessageHandler messageHandler;

		#endregion // Fields

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyDataMessageReceiver"/> class.
		/// </summary>
		/// <param name="windowTitle">The window title.</param>
		/// <param name="messageHandler">The message handler.</param>
		/// <exception cref="ArgumentNullException"><paramref name="windowTitle"/> must not be <c>null</c>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="messageHandler"/> must not be <c>null</c>.</exception>
		public CopyDataMessageReceiver(string windowTitle, CopyDataMessageHandler messageHandler)
		{
			if (string.IsNullOrEmpty(windowTitle))
			{
				throw new ArgumentNullException("windowTitle", "'windowTitle' cannot be null or empty.");
			}

			if (messageHandler == null)
			{
				throw new ArgumentNullException("messageHandler", "'messageHandler' cannot be null.");
			}

			this.messageHandler = messageHandler;

			if (OperationSystemInformation.IsHigherOrEqualWindowsVista)
			{
				//-------------------------------------------------------
				// Starting with Windows Vista, WM_COPYDATA is blocked by UIPI.
				// From the MSDN:
				// To allow a message to be received, an application can call the ChangeWindowMessageFilter function.
				// Use the ChangeWindowMessageFilterEx function to allow or block messages.
				// <see cref="http://msdn.microsoft.com/en-us/library/ms644946.aspx">MSDN: ChangeWindowMessageFilterEx function</see>
				//-------------------------------------------------------
				Win32ApiMessages.ChangeWindowMessageFilter((uint)Win32ApiMessages.WM_COPYDATA, Win32ApiMessages.MSGFLT_ADD);
			}

			// Assign default values to the parameter used when creating a window
			CreateParams createParams = new CreateParams();
			// The caption is what FindWindow looks for, so with two receivers under one title only
			// one of them is reached by title.
			createParams.Caption = windowTitle;
			createParams.ClassName = null;
			createParams.X = 0;
			createParams.Y = 0;
			createParams.Height = 0;
			createParams.Width = 0;
			createParams.Style = 0;

			// Create the actual window
			CreateHandle(createParams);
		}

		#region Methods

		#region OnMessage

		/// <summary>
		/// Overridden. tells the window how to respond the the window messages
		/// </summary>
		/// <param name="m">Message to be handled.</param>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case Win32ApiMessages.WM_COPYDATA:
					// WM_COPYDATA: Copies data to another process.
					Win32ApiMessages.COPYDATASTRUCT copyData = (Win32ApiMessages.COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(Win32ApiMessages.COPYDATASTRUCT));

					// An empty payload is not passed to the handler, and the message result is
					// left as it was.
					if (copyData.cbData > 0)
					{
						var receivedData = new byte[copyData.cbData];
						// The payload is copied into managed memory because the sender frees its
						// buffer as soon as SendMessage returns.
						Marshal.Copy(copyData.lpData, receivedData, 0, copyData.cbData);
						// In this protocol, dwData carries the sender's reply window handle, not
						// application data.
						m.Result = (IntPtr)RaiseOnReceived(copyData.dwData, receivedData);
					}

					// WM_COPYDATA is fully handled here and never passed to base.WndProc.
					break;
				default:
					// All other messages, window creation among them, go to the default handling.
					base.WndProc(ref m);
					return;

			}
		}

		/// <summary>
		/// Raises the MessageReceived event.
		/// </summary>
		/// <param name="callingWindowHandle">The calling window handle.</param>
		/// <param name="receivedData">The received data.</param>
		/// <returns></returns>
		private int RaiseOnReceived(IntPtr callingWindowHandle, byte[] receivedData)
		{
			if (messageHandler != null)
			{
				// Runs synchronously on the window's thread while the sender waits.
				return messageHandler(callingWindowHandle, receivedData);
			}

			return 0;
		}

		#endregion // OnMessage

		#endregion // Methods
	}
}
