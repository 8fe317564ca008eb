/*
 * Builds a fixed control tree for tests: a panel holding the save button, a text box, and a menu
 * strip whose file menu holds an open item, each control with a Name and exposed through a
 * readonly field.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Evberen.XO.Utility.Tests
{
    /// <summary>
    /// A form with localized resources, as the designer would write it.
    /// </summary>
    public class TranslatedForm : Form
    {
        public readonly Button SaveButton = new Button { Name = "saveButton", Bounds = new Rectangle(10, 20, 90, 30) };
        public readonly TextBox NameBox = new TextBox { Name = "nameBox", Text = "typed" };
        public readonly MenuStrip Menu = new MenuStrip { Name = "menu" };
        public readonly ToolStripMenuItem FileMenu = new ToolStripMenuItem { Name = "fileMenu" };
        public readonly ToolStripMenuItem OpenItem = new ToolStripMenuItem { Name = "openItem" };

        public TranslatedForm()
        {
            FileMenu.DropDownItems.Add(OpenItem);
            Menu.Items.Add(FileMenu);
            // The button sits inside the panel, so it is not among the form's own top-level
            // Controls.
            Panel panel = new Panel { Name = "panel" };
            panel.Controls.Add(SaveButton);
            Controls.Add(panel);
            Controls.Add(NameBox);
            Controls.Add(Menu);
        }
    }
}
