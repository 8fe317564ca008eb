namespace Evberen.XO.Utility.Help
{
	/// <summary>
	/// Handles HtmlHelp.HelpRequestedExt; setting Handled replaces the default display.
	/// </summary>
	public delegate void HelpHandlerExt(object sender, HelpEventArgsExt e);
}
