/*
 * Serves calls from another process through a hidden window titled with the given name, which
 * receives WM_COPYDATA messages. Each payload is deserialized into a FunctionCall and run through
 * the dispatcher. The answer, or the thrown exception, is sent back to the caller's window while
 * the caller is still blocked in its own send. The caller's window handle arrives with each
 * message and is the only address used for the reply. The integer the handler returns becomes the
 * result of the caller's SendMessage, which FunctionCallSender compares against the
 * FunctionCallResult codes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Evberen.XO.Utility.SystemInteraction.FunctionCalls.Protocol;
using Evberen.XO.Utility.SystemInteraction.Serialization;
using Evberen.XO.Utility.SystemInteraction.WindowsMessaging;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	/// <summary>
	/// Receives calls for functions from another thread.
	/// </summary>
	public class FunctionCallReceiver : NativeWindow, IDisposable
	{
		/// <summary>
		/// Used to receive window messages.
		/// </summary>
		private readonly CopyDataMessageReceiver messageReceiver;
		/// <summary>
		/// Used to send an execute a function.
		/// </summary>
		private readonly IFunctionCallDispatcher functionCallDispatcher;

		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionCallReceiver"/> class.
		/// </summary>
		/// <param name="windowTitle">The window title.</param>
		/// <param name="functionCallDispatcher">The function call dispatcher.</param>
		public FunctionCallReceiver(string windowTitle, IFunctionCallDispatcher functionCallDispatcher)
		{
			if (string.IsNullOrEmpty(windowTitle))
			{
				throw new ArgumentNullException("windowTitle", "'windowTitle' cannot be null or empty.");
			}

			if (functionCallDispatcher == null)
			{
				throw new ArgumentNullException("functionCallDispatcher", "'functionCallDispatcher' cannot be null.");
			}

			this.functionCallDispatcher = functionCallDispatcher;

			// The receiver creates a window titled windowTitle, which a FunctionCallSender finds
			// with FindWindow. Every WM_COPYDATA it gets is routed to
			// messageReceiver_MessageReceived.
			messageReceiver = new CopyDataMessageReceiver(windowTitle, messageReceiver_MessageReceived);
		}

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
			// Destroy the associated window
			messageReceiver.DestroyHandle();
        }

		#region Returning return values for function call

		/// <summary>
		/// Sends a return value to the caller.
		/// </summary>
		/// <param name="callingWindowHandle">The window handle of the function caller.</param>
		/// <param name="functionCallGuid">The function call GUID.</param>
		/// <param name="functionCallReturnValue">The value that will be returned to the caller.</param>
		/// <returns></returns>
		private int SendReturnValueToCaller(IntPtr callingWindowHandle, string functionCallGuid, FunctionCallReturnValue functionCallReturnValue)
		{
			// Check conditions
			if (callingWindowHandle.Equals(IntPtr.Zero))
			{
				throw new ArgumentException("'callingWindowHandle' cannot be IntPtr.Zero.", "callingWindowHandle");
			}

			if (string.IsNullOrEmpty(functionCallGuid))
			{
				throw new ArgumentNullException("functionCallGuid", "'functionCallGuid' cannot be null or empty.");
			}

			if (functionCallReturnValue == null)
			{
				throw new ArgumentNullException("functionCallReturnValue", "'functionCallReturnValue' cannot be null.");
			}

			// Create a message sender to send the return value message to the calling process.
			var copyDataMessageSender = new CopyDataMessageSender(callingWindowHandle);
			// The reply reuses the call's GUID so the sender can match it against the call it is
			// waiting for.
			var returnMessage = CreateReturnMessage(functionCallGuid, functionCallReturnValue);
			// The reply is sent while the caller is still inside its own SendMessage, so the
			// caller's return-value field is set before that call returns. The result here is the
			// caller handler's code, Success, which becomes this message's result.
			return (int)copyDataMessageSender.SendMessage(returnMessage, IntPtr.Zero);
		}

		/// <summary>
		/// Sends the exception to caller.
		/// </summary>
		/// <param name="callingWindowHandle">The calling window handle.</param>
		/// <param name="functionCallGuid">The function call GUID.</param>
		/// <param name="exception">The exception.</param>
		private void SendExceptionToCaller(IntPtr callingWindowHandle, string functionCallGuid, Exception exception)
		{
			// Check conditions
			if (callingWindowHandle.Equals(IntPtr.Zero))
			{
				throw new ArgumentException("'callingWindowHandle' cannot be IntPtr.Zero.", "callingWindowHandle");
			}

			if (string.IsNullOrEmpty(functionCallGuid))
			{
				throw new ArgumentNullException("functionCallGuid", "'functionCallGuid' cannot be null or empty.");
			}

			if (exception == null)
			{
				throw new ArgumentNullException("exception", "'exception' cannot be null.");
			}

			// Create a message sender to send the return value message to the calling process.
			var copyDataMessageSender = new CopyDataMessageSender(callingWindowHandle);
			var returnMessage = CreateExceptionReturnMessage(functionCallGuid, exception);
			// Once this returns, the sender has stored the exception. The HandledExceptionError
			// code the handler then returns makes the sender rethrow it.
			copyDataMessageSender.SendMessage(returnMessage, IntPtr.Zero);
		}

		/// <summary>
		/// Creates the exception return message.
		/// </summary>
		/// <param name="functionCallGuid">The function call GUID.</param>
		/// <param name="exception">The exception that should be returned to the caller.</param>
		/// <returns></returns>
		private byte[] CreateExceptionReturnMessage(string functionCallGuid, Exception exception)
		{
			if (string.IsNullOrEmpty(functionCallGuid))
			{
				throw new ArgumentNullException("functionCallGuid", "'functionCallGuid' cannot be null or empty.");
			}

			if (exception == null)
			{
				throw new ArgumentNullException("exception", "'exception' cannot be null.");
			}

			// Create the function call protocol with the specified function call result.
			var functionCallReturnProtocol = new FunctionCallReturnProtocol(new Guid(functionCallGuid), exception, new byte[0]);

			// Serialize the protocol data to a binary message
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The protocol built above carries the exception with empty return data, and the
				// sender rethrows it in its own process once Send resumes.
				VersionIndependentBinaryFormatter formatter = new VersionIndependentBinaryFormatter();
				formatter.Serialize(memoryStream, functionCallReturnProtocol);
				return memoryStream.ToArray();
			}
		}

		#endregion // Returning return values for function call

		#region Sending function calls

		/// <summary>
		/// Creates the function call.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="functionCallGuid">The function call GUID.</param>
		/// <returns></returns>
		private FunctionCall CreateFunctionCallByMessage(byte[] data, out string functionCallGuid)
		{
			// Check conditions.
			if (data == null)
			{
				throw new ArgumentNullException("data", "'data' cannot be null.");
			}

			FunctionCall functionCall;

			//--------------------------------------------------------
			// Convert binary data to function call
			//--------------------------------------------------------
			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				// Messages come from any process, so only the protocol's own types are read.
				VersionIndependentBinaryFormatter formatter = new VersionIndependentBinaryFormatter(new Type[] { typeof(FunctionCallSendProtocol), typeof(Guid) });
				// A payload of another type makes the as-cast yield null. The next line then
				// throws NullReferenceException, which the handler's catch reports as UnknownError
				// because no GUID has been read yet.
				var functionCallSendProtocol = formatter.Deserialize(memoryStream) as FunctionCallSendProtocol;

				// The GUID is taken out before the FunctionCall is built. If the constructor then
				// rejects an empty name or null data, the handler still knows which call failed
				// and returns the exception to the caller.
				functionCallGuid = functionCallSendProtocol.FunctionCallGuid.ToString();
				functionCall = new FunctionCall(functionCallSendProtocol.Name, functionCallSendProtocol.Data);
			}

			return functionCall;
		}

		/// <summary>
		/// Creates the return message.
		/// </summary>
		/// <param name="functionCallGuid">The function call GUID.</param>
		/// <param name="functionCallReturnValue">The function call return value.</param>
		/// <returns></returns>
		private byte[] CreateReturnMessage(string functionCallGuid, FunctionCallReturnValue functionCallReturnValue)
		{
			// Create the function call protocol with the specified function call result.
			var functionCallReturnProtocol = new FunctionCallReturnProtocol(new Guid(functionCallGuid), null, functionCallReturnValue.ReturnValueData);

			// Serialize the protocol data to a binary message
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The exception slot is null here, which tells the sender the call succeeded and
				// Data holds the return value.
				VersionIndependentBinaryFormatter formatter = new VersionIndependentBinaryFormatter();
				formatter.Serialize(memoryStream, functionCallReturnProtocol);
				return memoryStream.ToArray();
			}
		}

		#endregion // Sending function calls

		#region Event handlers

		/// <summary>
		/// Messages received handler.
		/// </summary>
		/// <param name="callingWindowHandle">The calling window handle.</param>
		/// <param name="receivedData">The received data.</param>
		private int messageReceiver_MessageReceived(IntPtr callingWindowHandle, byte[] receivedData)
		{
			// Check conditions.
			// The callingWindowHandle handle can be IntPtr.Zero if the caller does not use the SendMessage method,
			// but throws an exception instead, if a error occurres.
			if (callingWindowHandle.Equals(IntPtr.Zero))
			{
				throw new ArgumentException("'callingWindowHandle' cannot be IntPtr.Zero.", "callingWindowHandle");
			}

			if (receivedData == null)
			{
				throw new ArgumentNullException("receivedData", "'receivedData' cannot be null.");
			}

			// Set only once the GUID has been read from the message; until then the catch below
			// has no call to reply to.
			string functionCallGuid = null;

			try
			{
				FunctionCall functionCall = CreateFunctionCallByMessage(receivedData, out functionCallGuid);
				// Any exception from the dispatched function lands in the catch below and is
				// returned to the caller instead of leaving the window procedure.
				FunctionCallReturnValue result = functionCallDispatcher.Execute(functionCall);

				if (!callingWindowHandle.Equals(IntPtr.Zero) && result != null)
				{
					// A non-null result is pushed back in a nested message. A null result skips
					// the reply, so the sender's Send returns null.
					return SendReturnValueToCaller(callingWindowHandle, functionCallGuid, result);
				}
				
				return FunctionCallResult.Success;
			}
			catch (Exception ex)
			{
				// A message that could not be read has no call to answer.
				if (functionCallGuid == null)
				{
					return FunctionCallResult.UnknownError;
				}

				// If sending the exception also fails, that exception leaves this handler
				// uncaught.
				SendExceptionToCaller(callingWindowHandle, functionCallGuid, ex);
				// The code -1002 tells the sender to rethrow the exception it has just received.
				return FunctionCallResult.HandledExceptionError;
			}

		}
		#endregion // Event handlers
	}
}
