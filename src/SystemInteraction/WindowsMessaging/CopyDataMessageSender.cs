/*
 * Delivers a byte array to another window with WM_COPYDATA, either to a fixed handle or to the
 * window that currently has a given title. The bytes and a COPYDATASTRUCT are placed in unmanaged
 * memory, the synchronous SendMessage lets the receiving window copy them, and both buffers are
 * freed once it returns. The receiver's result comes back as the return value.
 */
using System;
using System.Runtime.InteropServices;

namespace Evberen.XO.Utility.SystemInteraction.WindowsMessaging
{
	/// <summary>
	/// Sends WM_COPYDATA window messages.
	/// </summary>
	public class CopyDataMessageSender
	{
		#region Fields

		/// <summary>
		/// Only one of these is set. The title constructor leaves the handle zero and the handle
		/// constructor leaves the title null, and SendMessage picks the target by which one is
		/// present.
		/// </summary>
		private readonly string destinationWindowTitle;
		private readonly IntPtr destinationWindowHandle;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyDataMessageSender"/> class.
		/// </summary>
		/// <param name="destinationWindowTitle">The destination window title.</param>
		/// <exception cref="ArgumentNullException"><paramref name="destinationWindowTitle"/> must not be <c>null</c> or zero length.</exception>
		public CopyDataMessageSender(string destinationWindowTitle)
		{
			if (string.IsNullOrEmpty(destinationWindowTitle))
			{
				throw new ArgumentNullException("destinationWindowTitle", "'destinationWindowTitle' cannot be null or empty.");
			}

			this.destinationWindowTitle = destinationWindowTitle;
		    Win32ApiMessages.ChangeWindowMessageFilter((uint) Win32ApiMessages.WM_COPYDATA,
		                                               Win32ApiMessages.MSGFLT_ADD);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyDataMessageSender"/> class.
		/// </summary>
		/// <param name="destinationWindowHandle">The destination window handle.</param>
		/// <exception cref="ArgumentException"><paramref name="destinationWindowHandle"/> cannot be <c>IntPtr.Zero</c>.</exception>
		public CopyDataMessageSender(IntPtr destinationWindowHandle)
		{
			if (destinationWindowHandle.Equals(IntPtr.Zero))
			{
				throw new ArgumentException("'destinationWindowHandle' cannot be IntPtr.Zero.", "destinationWindowHandle");
			}

			this.destinationWindowHandle = destinationWindowHandle;
		    Win32ApiMessages.ChangeWindowMessageFilter((uint) Win32ApiMessages.WM_COPYDATA,
		                                               Win32ApiMessages.MSGFLT_ADD);
		}
		
		#endregion // Constructors

		#region Methods

		#region SendMessage

		/// <summary>
		/// Sends the message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="sourceWindowHandle">The source window handle.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException"><paramref name="message"/> cannot be <c>null</c>.</exception>
		/// <exception cref="Exception">Destination window could not be found.</exception>
		public IntPtr SendMessage(byte[] message, IntPtr sourceWindowHandle)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message", "'message' cannot be null.");
			}
			
			IntPtr destinationWindow = destinationWindowHandle;

			// The title is looked up on every send, so a receiver window recreated under the same
			// title is still reached.
			if (destinationWindowTitle != null)
			{
				destinationWindow = Win32ApiMessages.FindWindow(null, destinationWindowTitle);
			}

			// Only the title path can reach this, because the handle constructor rejects
			// IntPtr.Zero.
			if (destinationWindow.Equals(IntPtr.Zero))
			{
				throw new Exception(string.Format("Could not find window '{0}'",
				                                  destinationWindowTitle));
			}
			
			return SendMessage(destinationWindow, message, sourceWindowHandle);
		}

		/// <summary>
		/// Sends the message.
		/// </summary>
		/// <param name="destinationWindowHandle">The destination window handle.</param>
		/// <param name="message">The message.</param>
		/// <param name="sourceWindowHandle">The source window handle.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentException"><paramref name="destinationWindowHandle"/> cannot be <c>IntPtr.Zero</c>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="message"/> cannot be <c>null</c>.</exception>
		public static IntPtr SendMessage(IntPtr destinationWindowHandle, byte[] message, IntPtr sourceWindowHandle)
		{
			if (destinationWindowHandle.Equals(IntPtr.Zero))
			{
				throw new ArgumentException("'destinationWindowHandle' cannot be IntPtr.Zero.", "destinationWindowHandle");
			}
			
			if (message == null)
			{
				throw new ArgumentNullException("message", "'message' cannot be null.");
			}
			
			Win32ApiMessages.COPYDATASTRUCT copyDataStructure;
			// dwData carries the source window handle for the receiver to reply to;
			// FunctionCallReceiver's handler throws when it is IntPtr.Zero.
			copyDataStructure.dwData = sourceWindowHandle;
			copyDataStructure.cbData = message.Length;
			// cbData is the exact byte count with no terminator, so a 10-byte message gives cbData
			// 10.
			copyDataStructure.lpData = Marshal.AllocCoTaskMem(message.Length);

			// Copy the message to the buffer.
			Marshal.Copy(message, 0, copyDataStructure.lpData, message.Length);

			// WM_COPYDATA takes a pointer to the structure as lParam, so the structure itself is
			// copied to unmanaged memory as well.
			IntPtr copyDataPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(copyDataStructure));

			// Convert the structure to buffer also.
			Marshal.StructureToPtr(copyDataStructure, copyDataPointer, true);

			// Send the message
			IntPtr sendMessageResult = Win32ApiMessages.SendMessage(destinationWindowHandle, Win32ApiMessages.WM_COPYDATA, IntPtr.Zero, copyDataPointer);

			// Freeing right after the call holds because SendMessage does not return until the
			// receiving window procedure has finished with the data.
			Marshal.FreeCoTaskMem(copyDataStructure.lpData);
			Marshal.FreeCoTaskMem(copyDataPointer);

			// For a FunctionCallReceiver target, this is the FunctionCallResult code its handler
			// returned.
			return sendMessageResult;
		}
		#endregion // SendMessage

		#endregion // Methods
	}
}
