/*
 * Makes synchronous calls into another process. Each Send serializes the call with a fresh GUID
 * and delivers it by WM_COPYDATA to the window found by title. It also passes the handle of a
 * private reply window so the receiver can answer. The reply arrives on that window while Send is
 * still blocked in SendMessage, and OnCopyDataMessageReceived stores the return value or the
 * exception in fields that Send reads after SendMessage returns. These fields hold only the latest
 * call, so each Send resets them first.
 */
using System;
using System.IO;
using Evberen.XO.Utility.SystemInteraction.FunctionCalls.Protocol;
using Evberen.XO.Utility.SystemInteraction.Serialization;
using Evberen.XO.Utility.SystemInteraction.WindowsMessaging;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	/// <summary>
	/// Can send function calls to a specified function receiver by its window title.
	/// </summary>
	public class FunctionCallSender : IDisposable
	{
		#region Fields
		/// <summary>
		/// Used to send window meassages.
		/// </summary>
		private readonly CopyDataMessageSender copyDataMessageSender;

	    /// <summary>
	    /// Used to receive window meassages.
	    /// </summary>
	    private readonly CopyDataMessageReceiver copyDataMessageReceiver;
		/// <summary>
		/// The return value that is returned from the caller function.
		/// </summary>
		private FunctionCallReturnValue functionCallReturnValue;
		/// <summary>
		/// The guid of the current function call.
		/// </summary>
		private Guid functionCallGuid;
		/// <summary>
		/// The exception that is returned from the caller function.
		/// </summary>
		private Exception functionCallException;
		#endregion // Fields

		#region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCallSender"/> class.
        /// </summary>
        /// <param name="windowTitle">The window title.</param>
		public FunctionCallSender(string windowTitle)
		{
			if (string.IsNullOrEmpty(windowTitle))
			{
				throw new ArgumentNullException("windowTitle", "'windowTitle' cannot be null or empty.");
			}

			copyDataMessageSender = new CopyDataMessageSender(windowTitle);

			// The reply window is addressed by handle, not by title; the GUID gives every sender
			// its own caption.
			copyDataMessageReceiver = new CopyDataMessageReceiver("FunctionCallReceiver_" + Guid.NewGuid(),OnCopyDataMessageReceived);
		}

		#endregion // Constructors

		#region Methods
		#region Send
		/// <summary>
		/// Sends the specified function call.
		/// </summary>
		/// <param name="functionCall">The function call.</param>
		/// <returns></returns>
		public FunctionCallReturnValue Send(FunctionCall functionCall)
		{
			if (functionCall == null)
			{
				throw new ArgumentNullException("functionCall", "'functionCall' cannot be null.");
			}

		    // Both results are cleared and a new GUID drawn before sending. A reply left over from
		    // an earlier call is then not reported, and a late reply to it fails the GUID check.
		    functionCallReturnValue = null;
            functionCallException = null;
            functionCallGuid = Guid.NewGuid();
            
            //--------------------------------
            // Send the function call to the
            // receiver
            //--------------------------------
            var functionCallMessage = CreateSendMessage(functionCall);
		    // Blocks until the receiver's window procedure returns. The reply window's handle goes
		    // out as the COPYDATASTRUCT's dwData and reaches the receiver as callingWindowHandle.
		    IntPtr sendResult = copyDataMessageSender.SendMessage(functionCallMessage, copyDataMessageReceiver.Handle);

            // Both conditions are needed: the code only says an exception was handled, and the
            // field holds it only if the reply was stored.
            if (sendResult.Equals((IntPtr)FunctionCallResult.HandledExceptionError) && functionCallException != null)
            {
                throw functionCallException;
            }
            
            // Any other code becomes a FunctionCallException carrying that code; for example, 0
            // when the receiver could not read the message.
            if (!sendResult.Equals((IntPtr) FunctionCallResult.Success))
		    {
		        throw new FunctionCallException((int)sendResult);
		    }

		    // Null when the receiver's function returned null, since no reply was sent.
		    return functionCallReturnValue;

		}
        #endregion // Send

		#region Creating protocols

		/// <summary>
		/// Creates the send message.
		/// </summary>
		/// <param name="functionCall">The function call.</param>
		/// <returns></returns>
        private byte[] CreateSendMessage(FunctionCall functionCall)
		{
			if (functionCall == null)
			{
				throw new ArgumentNullException("functionCall", "'functionCall' cannot be null.");
			}

			// The current GUID is embedded here, which is why Send must set it before building the
			// message.
			var functionCallSendProtocol = new FunctionCallSendProtocol(functionCallGuid, functionCall.Name, null, functionCall.ArgumentData);

			using (MemoryStream memoryStream = new MemoryStream())
			{
				VersionIndependentBinaryFormatter formatter = new VersionIndependentBinaryFormatter();
				formatter.Serialize(memoryStream, functionCallSendProtocol);
				return memoryStream.ToArray();
			}
		}
		#endregion // Creating protocols

        #region IDisposable
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
			// Destroy the associated window
			copyDataMessageReceiver.DestroyHandle();
        }
        #endregion //IDisposable

		#region Event handlers
        #region OnCopyDataMessageReceived
		/// <summary>
        /// Called when the function call receiver has a message received.
		/// </summary>
		/// <param name="callingWindowHandle">The calling window handle.</param>
		/// <param name="receivedData">The received data.</param>
		/// <returns></returns>
		private int OnCopyDataMessageReceived(IntPtr callingWindowHandle, byte[] receivedData)
		{
			if (receivedData == null)
			{
				throw new ArgumentNullException("receivedData", "'receivedData' cannot be null.");
			}

            // Runs while the receiver is still inside its reply send, so the fields are set before
            // Send continues.
            HandleFunctionCallReturnValue(receivedData);
            // This Success is what the receiver's reply send returns, and the receiver passes it
            // back as the original call's result.
            return FunctionCallResult.Success;
		}
		#endregion // OnCopyDataMessageReceived

        #region HandleFunctionCallReturnValue
		/// <summary>
		/// Parses the receivedData and handles the return value appropriatly.
		/// </summary>
		/// <param name="receivedData">The received data.</param>
		private void HandleFunctionCallReturnValue(byte[] receivedData)
		{
			if (receivedData == null)
			{
			    throw new ArgumentNullException("receivedData", "'receivedData' cannot be null.");
			}

		    using (MemoryStream memoryStream = new MemoryStream(receivedData))
		    {
		        // Messages come from any process, so only the protocol's own types are read: the
		        // answer, its GUID and an exception with its data dictionary.
		        VersionIndependentBinaryFormatter formatter = new VersionIndependentBinaryFormatter(new Type[] { typeof(FunctionCallReturnProtocol), typeof(Guid), typeof(Exception), typeof(System.Collections.IDictionary) });
		        // A reply that is not a FunctionCallReturnProtocol yields null here, and the next
		        // check then throws NullReferenceException.
		        var functionCallReturnProtocol = formatter.Deserialize(memoryStream) as FunctionCallReturnProtocol;


		        // A GUID that does not match the call in progress throws, so a stray or late reply
		        // never replaces the current result.
		        if (!functionCallGuid.Equals(functionCallReturnProtocol.FunctionCallGuid))
		        {
		            throw new Exception("Invalid function call return package.");
		        }

		        if (functionCallReturnProtocol.Exception != null)
		        {
		            functionCallException = functionCallReturnProtocol.Exception;
		            functionCallReturnValue = null;
		        }
		        else
		        {
		            // FunctionCallReturnValue rejects null Data, so a reply without an exception
		            // must carry a byte array.
		            functionCallReturnValue = new FunctionCallReturnValue(functionCallReturnProtocol.Data);
		        }
		    }
		}
		#endregion // HandleFunctionCallReturnValue

		#endregion // Event handlers
		#endregion // Methods
	}
}
