using System;

namespace Evberen.XO.Utility.SystemInteraction.WindowsMessaging
{
	/// <summary>
	/// Handles the data of a received WM_COPYDATA message.
	/// </summary>
	/// <param name="callingWindowHandle">The calling window handle.</param>
	/// <param name="receivedData">The received data.</param>
	/// <returns>The result returned to the sender.</returns>
	public delegate int CopyDataMessageHandler(IntPtr callingWindowHandle, byte[] receivedData);
}
