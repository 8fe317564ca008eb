using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Evberen.XO.Utility.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// Sets an application setting of the running test host in memory (Mono's configuration
        /// system), as the program's config file would.
        /// </summary>
        public static void SetAppSetting(string key, string value)
        {
            ConfigurationManager.GetSection("appSettings");
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Configuration configuration = (Configuration)system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            configuration.AppSettings.Settings.Remove(key);
            if (value != null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
        }

        /// <summary>
        /// Runs show while a timer answers each modal dialog it opens, by pressing the button
        /// with the given text or by closing it; returns "caption|message" of each dialog.
        /// </summary>
        public static List<string> AnswerDialogs(Action show, string button = null)
        {
            List<string> seen = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, args) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal && form.Visible && form.DialogResult == DialogResult.None);
                    if (dialog == null)
                    {
                        return;
                    }
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    seen.Add(dialog.Text + "|" + (text != null ? text.GetValue(dialog) : dialog.Controls.OfType<Label>().Select(label => label.Text).FirstOrDefault()));
                    if (button != null)
                    {
                        dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
                    }
                    else
                    {
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                show();
            }
            return seen;
        }
    }
}
