/*
 * Maps the integer codes exchanged between the function call receiver and sender to readable
 * messages. Negative values are errors, 1 is success, 0 is unknown, and any other code gets a
 * generic text.
 */
using System.Globalization;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	public class FunctionCallResult
	{
		#region Constants
		/// <summary>
		/// The sender compares its SendMessage result with Success and HandledExceptionError, so
		/// changing these numbers changes how replies are read on both sides.
		/// </summary>
		public const int HandledExceptionError = -1002;
		public const int CouldNotSendResultError = -1001;
		public const int FunctionNotSupportedError = -1000;
		public const int UnknownError = 0;
		public const int Success = 1;
		#endregion // Constants

		#region Fields
		private readonly int functionCallResult;
		#endregion // Fields

		#region Properties

		/// <summary>
		/// Gets the message for the function call result.
		/// </summary>
		public string Message
		{
			// Computed on every read from the stored code.
			get { return CreateMessageByFunctionCallResult(); }
		}
		#endregion // Properties

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionCallResult"/> class.
		/// </summary>
		/// <param name="functionCallResult">The function call result.</param>
		public FunctionCallResult(int functionCallResult)
		{
			this.functionCallResult = functionCallResult;
		}
		#endregion // Constructors

		#region Methods
		/// <summary>
		/// Creates the message by function call result.
		/// </summary>
		/// <returns></returns>
		private string CreateMessageByFunctionCallResult()
		{
			if (functionCallResult.Equals(FunctionCallResult.FunctionNotSupportedError))
			{
				return "The called function is not supported.";
			}

			if (functionCallResult.Equals(FunctionCallResult.UnknownError))
			{
				return "Unknown function call error";
			}

			if (functionCallResult.Equals(FunctionCallResult.HandledExceptionError))
			{
				// An exception occured on executing the a function. The exception was handled and send back to
				// the caller.
				return "An exception occured on executing the a function. The exception was handled and send back to the caller.";
			}

			if (functionCallResult.Equals(FunctionCallResult.Success))
			{
				return "Function call succeeded";
			}

			// CouldNotSendResultError has no text of its own and lands here, giving "No existing
			// message for function call result '-1001'."
			return string.Format(CultureInfo.CurrentCulture, "No existing message for function call result '{0}'.", functionCallResult);
		}
		#endregion // Methods
	}
}
