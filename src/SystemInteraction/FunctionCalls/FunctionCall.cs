/*
 * Immutable carrier for one named call and its already-serialized argument bytes, passed to a
 * dispatcher or a sender. The constructor rejects a missing name or null data; an empty byte array
 * is allowed.
 */
using System;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	/// <summary>
	/// A function call with a name and optional argument details.
	/// </summary>
	public class FunctionCall
	{
		/// <summary>
		/// The name of the function to call.
		/// </summary>
		public readonly string Name;
		/// <summary>
		/// Argument data as a byte array (serialized).
		/// </summary>
		public readonly byte[] ArgumentData;

		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionCall"/> class.
		/// </summary>
		/// <param name="name">Name of the function.</param>
		/// <param name="argumentData">Arguments as a byte array.</param>
		public FunctionCall(string name, byte[] argumentData)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name", "'name' cannot be null or empty.");
			}

			if (argumentData == null)
			{
				throw new ArgumentNullException("argumentData", "'argumentData' cannot be null.");
			}

			Name = name;
			// The array is stored by reference, so later changes by the caller show through
			// ArgumentData.
			ArgumentData = argumentData;
		}
	}
}
