/*
 * Edits the EnableLUA policy value under HKEY_LOCAL_MACHINE to check when the UAC assertion
 * throws, then restores the value and the key exactly as found.
 */
using Evberen.XO.Utility.Uac;
using Microsoft.Win32;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class UacTests
    {
        private const string PolicyKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

        [Fact]
        public void NeverNotifyThrowsWithTheResourceMessage()
        {
            // Recorded before CreateSubKey, which makes the key if it is absent, so cleanup
            // deletes only a key this test created.
            bool existed = Registry.LocalMachine.OpenSubKey(PolicyKey) != null;
            RegistryKey key = Registry.LocalMachine.CreateSubKey(PolicyKey);
            object previous = key.GetValue("EnableLUA");
            try
            {
                // A missing value and a value of 1 both pass; only 0 throws.
                key.DeleteValue("EnableLUA", false);
                UserAccessControlSettings.AssertUacSettingsNotSetToNeverNotify();
                key.SetValue("EnableLUA", 1);
                UserAccessControlSettings.AssertUacSettingsNotSetToNeverNotify();
                key.SetValue("EnableLUA", 0);

                UacLevelNeverNotifyNotSupportedException thrown = Assert.Throws<UacLevelNeverNotifyNotSupportedException>(
                    () => UserAccessControlSettings.AssertUacSettingsNotSetToNeverNotify());
                Assert.Equal("User Account Control is set to never notify. This setting is not supported; please raise the User Account Control level.", thrown.Message);
                // A message passed to the constructor replaces the resource text.
                Assert.Equal("own", new UacLevelNeverNotifyNotSupportedException("own").Message);
            }
            finally
            {
                // Restores the earlier value, or removes the one written here if there was none.
                if (previous != null)
                {
                    key.SetValue("EnableLUA", previous);
                }
                else
                {
                    key.DeleteValue("EnableLUA", false);
                }
                key.Close();
                if (!existed)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(PolicyKey);
                }
            }
        }
    }
}
