namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	/// <summary>
	/// Executes the function calls a <see cref="FunctionCallReceiver"/> receives.
	/// </summary>
	public interface IFunctionCallDispatcher
	{
		/// <summary>
		/// Executes the specified function call.
		/// </summary>
		/// <param name="functionCall">The function call.</param>
		/// <returns>The value returned to the caller, or <c>null</c> for none.</returns>
		FunctionCallReturnValue Execute(FunctionCall functionCall);
	}
}
