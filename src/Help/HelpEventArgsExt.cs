/*
 * Adds help request data to a mouse position taken from the cursor or from given HelpEventArgs,
 * copying only that position.
 */
namespace Evberen.XO.Utility.Help
{
	using System.Windows.Forms;

	public class HelpEventArgsExt : HelpEventArgs
	{
		public Control Parent;
		public string URL;
		public HelpNavigator Command;
		public object Param;
		public string Reference;
		public bool ParameterChanged;

		public HelpEventArgsExt()
			: base(Cursor.Position)
		{}

		public HelpEventArgsExt(HelpEventArgs helpEventArgs)
			: base(helpEventArgs.MousePos)
		{}
	}
}
