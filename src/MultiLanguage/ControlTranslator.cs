/*
 * Reapplies localized resources to a control, to its subcontrols down to a chosen depth and to the
 * items of any MenuStrip among them, while keeping the top control's position and size.
 * ControlHelper gathers the subcontrols into one flat list, in which a control's direct children
 * come before the descendants of any of those children. ControlTranslator then creates a single
 * ComponentResourceManager for the top control's type. It applies resources to each collected
 * control under its Name and to the top control under "$this", restores saved geometry, and
 * finally runs layout on every control. TranslateAllOpenForms and the static Translate build a
 * translator with depth Int32.MaxValue and run it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace Evberen.XO.Utility.MultiLanguage
{
    internal static class ControlHelper
    {
        /// <summary>
        /// Gets all subcontrols of a control (while level changes recursive).
        /// </summary>
        /// <param name="parentControl">Parent control.</param>
        /// <param name="depth">Number of levels to get sub controls of. If zero, not control will be returned.</param>
        /// <returns>All subcontrols of the parent control.</returns>
        public static List<Control> GetSubcontrols(Control parentControl, int depth)
        {
            if (parentControl == null)
            {
                throw new ArgumentNullException("parentControl");
            }

            List<Control> controls = new List<Control>();

            GetSubcontrolsRecursive(parentControl, depth, ref controls);

            return controls;
        }

        /// <summary>
        /// The result list is shared across all recursive calls. The level argument counts how many
        /// levels are still to be collected.
        /// </summary>
        private static void GetSubcontrolsRecursive(Control parentControl, int level, ref List<Control> result)
        {
            if (parentControl == null)
            {
                throw new ArgumentNullException("parentControl");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // A level of zero or less adds nothing, so a depth of 0 or a negative depth yields an
            // empty list.
            if (level > 0)
            {
                foreach (Control childControl in parentControl.Controls)
                {
                    result.Add(childControl);
                }
            }

            // Recursion goes one level deeper only while levels remain. For example, depth 2 adds
            // the children at level 2, then recurses into each child with level 1; that call adds
            // the grandchildren and stops, because 1 - 1 is not above zero.
            if (level - 1 > 0)
            {
                foreach (Control childControl in parentControl.Controls)
                {
                    GetSubcontrolsRecursive(childControl, level - 1, ref result);
                }
            }
        }
    }

    /// <summary>
    /// A ControlTranslator class takes care of translating all controls in the given control.
    /// </summary>
    public class ControlTranslator
    {
        /// <summary>
        /// The root control whose resources are applied; it is set once in the constructor and
        /// never null.
        /// </summary>
        Control control;
        /// <summary>
        /// Passed unchanged to ControlHelper.GetSubcontrols to limit how many nesting levels are
        /// translated.
        /// </summary>
        int depth;

        /// <summary>
        /// Int32.MaxValue as depth means every nesting level is collected in practice.
        /// </summary>
        public ControlTranslator(Control control)
            : this(control, Int32.MaxValue)
        {
        }

        public ControlTranslator(Control control, int depth)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            this.control = control;
            this.depth = depth;
        }

        /// <summary>
        /// Translates the entire control.
        /// </summary>
        public void Translate()
        {
            TranslateWholeControl(control);
        }

        /// <summary>
        /// Translates all open control windows
        /// </summary>
        public static void TranslateAllOpenForms()
        {
            FormCollection col = Application.OpenForms;

            for (int i = 0; i < col.Count; ++i)
            {
                ControlTranslator trans = new ControlTranslator(col[i]);
                trans.Translate();
            }
        }

        /// <summary>
        /// Translates the entire control.
        /// </summary>
        /// <param name="control">Control object to use with resources.</param>
        public static void Translate(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            ControlTranslator translator = new ControlTranslator(control);
            translator.Translate();
        }

        /// <summary>
        /// Applies the resource entries keyed by name to one control, but keeps its position and
        /// size as they were before the call. A TextBox also keeps its current Text.
        /// </summary>
        private void TranslateSingleControl(Control control, string name, ComponentResourceManager componentResourceManager)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (componentResourceManager == null)
            {
                throw new ArgumentNullException("componentResourceManager");
            }

            #region GUI hacks

            // save some properties manually

            int saveLeft = control.Left;
            int saveTop = control.Top;
            int saveWidth = control.Width;
            int saveHeight = control.Height;

            string oldText = control.Text;

            #endregion

            // Sets each localizable property for which the resources hold an entry under this name
            // for the current UI culture; this may include Left, Top, Width, Height and Text.
            componentResourceManager.ApplyResources(control, name);

            #region GUI hacks

            // restore values
            control.Left = saveLeft;
            control.Top = saveTop;
            control.Width = saveWidth;
            control.Height = saveHeight;

            // "no text" option
            if (control is TextBox)
            {
                control.Text = oldText;
            }

            #endregion
        }

        /// <summary>
        /// Resources are applied to the subcontrols first, then to the top control, then geometry
        /// is restored, and layout is run only after all resources have been set.
        /// </summary>
        private void TranslateWholeControl(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            #region GUI hacks

            int saveLeft = control.Left;
            int saveTop = control.Top;
            int saveWidth = control.Width;
            int saveHeight = control.Height;

            #endregion

            // the ComponentResourceManager handles all resources used in the current type only.
            // So an instance must be created for the type of the control that currently is translated.
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(control.GetType());

            // All subcontrols are looked up in the resources of the top control's type by their
            // Name. This means a control with an empty Name, or one that has no entry there, has
            // nothing applied to it.
            List<Control> subcontrols = ControlHelper.GetSubcontrols(control, depth);

            foreach (Control c in subcontrols)
            {
                // handle current control
                TranslateSingleControl(c, c.Name, componentResourceManager);

                // Menu items are ToolStripItems, not Controls, so they never appear in the
                // subcontrol list and need their own walk.
                if (c is MenuStrip)
                {
                    // handle menu items
                    TranslateToolStripItems((c as MenuStrip).Items, componentResourceManager);
                }
            }

            // "$this" is the resource key that stands for the top control itself, not for one of
            // its children.
            TranslateSingleControl(control, "$this", componentResourceManager);

            #region GUI hacks

            // Restores the top control's geometry as it was before any subcontrol or "$this"
            // resource was applied.
            control.Left = saveLeft;
            control.Top = saveTop;
            control.Width = saveWidth;
            control.Height = saveHeight;

            #endregion

            // Subcontrols are laid out before the top control, and only after every resource has
            // been applied.
            foreach (Control c in subcontrols)
            {
                LayoutControl(c);
            }

            LayoutControl(control);
        }

        /// <summary>
        /// Recurses through drop-down items, so submenus at any depth are translated with the same
        /// resource manager.
        /// </summary>
        private void TranslateToolStripItems(ToolStripItemCollection items, ComponentResourceManager componentResourceManager)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (componentResourceManager == null)
            {
                throw new ArgumentNullException("componentResourceManager");
            }

            for (int i = 0; i < items.Count; ++i)
            {
                ToolStripItem item = items[i];

                componentResourceManager.ApplyResources(item, item.Name);

                if (item is ToolStripDropDownItem)
                {
                    TranslateToolStripItems((item as ToolStripDropDownItem).DropDownItems, componentResourceManager);
                }
            }
        }

        private void LayoutControl(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // Resumes layout without running it immediately; the next line then forces one layout
            // pass.
            control.ResumeLayout(false);
            control.PerformLayout();
        }
    }
}
