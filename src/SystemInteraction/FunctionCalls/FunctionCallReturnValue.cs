/*
 * Holds the serialized bytes a dispatched function returns. The receiver copies them into the
 * reply protocol and the sender rebuilds this object from the reply, so the bytes must not be
 * null, though an empty array is allowed.
 */
using System;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	public class FunctionCallReturnValue
	{
		/// <summary>
		/// Return value of the function call as a byte array (serialized).
		/// </summary>
		public readonly byte[] ReturnValueData;

		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionCallReturnValue"/> class.
		/// </summary>
		/// <param name="returnValueData">Return value data.</param>
		public FunctionCallReturnValue(byte[] returnValueData)
		{
			if (returnValueData == null)
			{
				throw new ArgumentNullException("returnValueData", "'returnValueData' cannot be null.");
			}

			ReturnValueData = returnValueData;
		}
	}
}
