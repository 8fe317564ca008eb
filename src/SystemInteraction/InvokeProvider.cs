/*
 * Sets Enabled, Text, a tooltip or Visible on a WinForms control from any thread. When
 * InvokeRequired is true, each method passes itself as a delegate to Control.Invoke, and the
 * repeated call on the control's thread takes the direct branch.
 */
using System.Windows.Forms;

namespace Evberen.XO.Utility.SystemInteraction
{
	public class InvokeProvider
	{
		/// <summary>
		/// Each delegate type matches its method's signature, so the method can be re-invoked with
		/// the same arguments.
		/// </summary>
		delegate void SetEnableControlCallback(Control control, bool enable);
		public static void SetEnableControl
			(Control control, bool enable)
		{
			if (control.InvokeRequired)
			{
				SetEnableControlCallback d = new SetEnableControlCallback(SetEnableControl);
				// Invoke blocks the caller until the control's thread has run the call, and an
				// exception thrown there surfaces here.
				control.Invoke(d, new object[] { control , enable });
			}
			else
			{
				control.Enabled = enable;
			}
		}

		delegate void SetTextControlCallback(Control control, string text);
		public static void SetTextControl
			(Control control, string text)
		{
			if (control.InvokeRequired)
			{
				SetTextControlCallback d = new SetTextControlCallback(SetTextControl);
				control.Invoke(d, new object[] { control , text });
			}
			else
			{
				control.Text = text;
			}
		}

		delegate void SetToolTipControlCallback(Control control, ToolTip toolTip, string toolTipText);
		public static void SetToolTipControl
			(Control control, ToolTip toolTip, string toolTipText)
		{
			if (control.InvokeRequired)
			{
				SetToolTipControlCallback d = new SetToolTipControlCallback(SetToolTipControl);
				control.Invoke(d, new object[] { control , toolTip , toolTipText});
			}
			else
			{
				// Thread affinity is checked on the control only.
				toolTip.SetToolTip(control, toolTipText);
			}
		}


		delegate void SetVisibleControlCallback(Control control, bool visible);
		public static void SetVisibleControl
			(Control control, bool visible)
		{
			if (control.InvokeRequired)
			{
				SetVisibleControlCallback d = new SetVisibleControlCallback(SetVisibleControl);
				control.Invoke(d, new object[] { control , visible });
			}
			else
			{
				control.Visible = visible;
			}
		}
	}
}
