/*
 * Builds the unhandled-exception dialog in code: the constructor lays out a message label, a
 * read-only box with exception.ToString() and three buttons whose DialogResult closes the dialog
 * with that result when it is shown modally. The title is read from
 * EvberenExceptionHandler.ApplicationName when the form is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evberen.XO.Utility.ExceptionHandling
{
    /// <summary>
    /// Dialog for an unhandled exception: shows the message and the exception's details and
    /// closes with Abort, Retry or Ignore as its DialogResult.
    /// </summary>
    public class UnhandledExceptionForm : Form
    {
        /// <summary>
        /// Kept so that Message can fall back to the exception's own text when set to null.
        /// </summary>
        private readonly Exception exception;
        private readonly Label messageLabel = new Label();
        private readonly TextBox detailsTextBox = new TextBox();

        public UnhandledExceptionForm(Exception exception)
        {
            this.exception = exception;

            Text = EvberenExceptionHandler.ApplicationName;
            ClientSize = new Size(520, 320);
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;

            messageLabel.SetBounds(12, 12, 496, 60);
            messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            messageLabel.Text = exception.Message;

            // Spans y 78 to 268, leaving 12 pixels above the button row at y 280.
            detailsTextBox.SetBounds(12, 78, 496, 190);
            // Anchored on all sides so it grows with the form while label and buttons keep their
            // edges.
            detailsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            detailsTextBox.Multiline = true;
            detailsTextBox.ReadOnly = true;
            detailsTextBox.ScrollBars = ScrollBars.Both;
            detailsTextBox.Text = exception.ToString();

            Controls.Add(messageLabel);
            Controls.Add(detailsTextBox);
            // Left edges 264, 350 and 436 with width 75 leave 11 pixels between buttons and end at
            // 511, 9 pixels inside the 520-wide client area.
            AddButton("&Abort", DialogResult.Abort, 264);
            AddButton("&Retry", DialogResult.Retry, 350);
            AddButton("&Ignore", DialogResult.Ignore, 436);
        }

        /// <summary>
        /// The text shown above the details; null shows the exception's own message.
        /// </summary>
        public string Message
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value ?? exception.Message; }
        }

        private void AddButton(string text, DialogResult result, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            button.SetBounds(left, 280, 75, 28);
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.Add(button);
        }
    }
}
