using Microsoft.Win32;

namespace Evberen.XO.Utility.Uac
{
    public class UserAccessControlSettings
    {

        /// <summary>
        /// Checks the HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System\EnableLUA value.
        /// If the key or value is not found nothing happens.
        /// </summary>
        /// <exception cref="UacLevelNeverNotifyNotSupportedException">The value is set to 0.</exception>
        public static void AssertUacSettingsNotSetToNeverNotify()
        {
            string path = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Policies\\System";
            object val;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false))
            {
                // Key does not exist, nothing to check
                if (key == null)
                {
                    return;
                }

                val = key.GetValue("EnableLUA", null);
            }


            // Key value does not exist, nothing to check
            if (val == null)
            {
                return;
            }

            // The value goes through its text form, so both a DWORD and a numeric string parse.
            // Non-numeric text throws FormatException instead of the UAC exception.
            int ival = int.Parse(val.ToString());

            if (ival == 0)
            {
                // Key is set to 0 => bad UAC
                throw new UacLevelNeverNotifyNotSupportedException();
            }
        }


    }
}
