/*
 * Tests the finder that lists installed tools by building fake install trees of empty executables
 * in a temporary directory. For the registry cases it also writes HKLM keys that point at those
 * trees. The finder is either given the install directory and version or reads them from the
 * registry. GetInstalledTools returns the tools found in a fixed order and can filter by category
 * flags. Registry keys are deleted in finally blocks, and Dispose removes the directory.
 */
using System;
using System.IO;
using System.Linq;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.InstalledTools;
using Microsoft.Win32;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class InstalledToolsTests : IDisposable
    {
        private readonly string directory = FileHelper.GetTempDirectory();

        public void Dispose()
        {
            FileHelper.DeleteDirectory(directory);
        }

        /// <summary>
        /// Creates any missing parent folders, writes an empty file and returns its full path,
        /// since the finder only needs the file to exist.
        /// </summary>
        private string Touch(string relativePath)
        {
            string path = Path.Combine(directory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public void ToolsUnderTheInstallDirectoryAreListedByCategory()
        {
            string install = Path.Combine(directory, "Software");
            // Folders named V5.0 Logic Extra and Vnext sit beside V4.3; the results hold an entry
            // for V5.0 and for V4.3 but none for Vnext.
            Directory.CreateDirectory(Path.Combine(install, "V5.0 Logic Extra"));
            Directory.CreateDirectory(Path.Combine(install, "Vnext"));
            Touch(Path.Combine("Software", "Tools", "ConfigurationManager", "SOMCM.exe"));
            Touch(Path.Combine("Software", "Tools", "ControllerAssistant", "ControllerAssistant.exe"));
            Touch(Path.Combine("Software", "Tools", "DrivesAssistant", "DrivesAssistant.exe"));
            Touch(Path.Combine("Software", "V4.3", "LogicBuilder", "Firmware", "Tools", "Exec Loader", "ExecLoaderWizardUsb.exe"));
            Touch(Path.Combine("Software", "V4.3", "LogicBuilder", "Firmware", "Tools", "ATV-IMC", "ATVIMC_Firmware_Loader_2.exe"));
            // The license manager folder is a sibling of the install directory, and the finder
            // still locates it there.
            string licenseManager = Touch(Path.Combine("JaldeMexLicenseManager", "LicenseManager.exe"));
            string tools = Path.Combine(install, "Tools");
            // Legacy tools are looked up under the version folder given to the constructor, here
            // V4.3.
            string legacyTools = Path.Combine(install, "V4.3", @"LogicBuilder\Firmware\Tools");

            InstalledToolsFinder finder = new InstalledToolsFinder(install, new Version(4, 3));
            InstalledTool[] all = finder.GetInstalledTools();

            // The first two entries are the product versions; they are sorted before comparing, so
            // the test does not fix their order between themselves.
            Assert.Equal(new[] { "SoMachine Logic V5.0", "SoMachine V4.3" }, all.Take(2).Select(tool => tool.ToolDisplayName).OrderBy(name => name));
            // ToString gives category, display name and quoted path; the order shows service tools
            // first, then legacy service tools, then the configuration tool.
            Assert.Equal(new[]
            {
                "ServiceTool: Controller Assistant ('" + Path.Combine(tools, @"ControllerAssistant\ControllerAssistant.exe") + "')",
                "ServiceTool: Drives Assistant ('" + Path.Combine(tools, @"DrivesAssistant\DrivesAssistant.exe") + "')",
                "LegacyServiceTool: Download ATV Firmware ('" + Path.Combine(legacyTools, "ATV-IMC", "ATVIMC_Firmware_Loader_2.exe") + "')",
                "LegacyServiceTool: Download M238 Firmware (USB) ('" + Path.Combine(legacyTools, @"Exec Loader\ExecLoaderWizardUsb.exe") + "')",
                "SoftwareConfigurationTool: Configuration Manager ('" + Path.Combine(tools, "ConfigurationManager", "SOMCM.exe") + "')",
            }, all.Skip(2).Take(5).Select(tool => tool.ToString()));
            // The license manager comes last at index 7, and its path is compared after
            // GetFullPath.
            Assert.Equal("License Manager", all[7].ToolDisplayName);
            Assert.Equal(licenseManager, Path.GetFullPath(all[7].ExecutablePath));
            // Index 6 is the configuration tool, which is marked as needing admin rights.
            Assert.True(all[6].AdminRightsRequired);
            // The tool at index 2 maps the pt culture key to its own language switch, while the
            // tool at index 3 has no map at all.
            Assert.Equal("-language pt-br", all[2].LocalizationParameters["pt"]);
            Assert.Null(all[3].LocalizationParameters);
            // Combined flags return the tools of either category in the same order as the full
            // list.
            Assert.Equal(new[] { ToolCategory.ServiceTool, ToolCategory.ServiceTool, ToolCategory.SoftwareConfigurationTool },
                finder.GetInstalledTools(ToolCategory.ServiceTool | ToolCategory.SoftwareConfigurationTool).Select(tool => tool.ToolCategory).ToArray());
        }

        [Fact]
        public void TheInstallDirectoryAndLicenseManagerAreFoundThroughTheRegistry()
        {
            string install = Path.Combine(directory, "Installed");
            Touch(Path.Combine("Installed", "Tools", "DrivesAssistant", "DrivesAssistant.exe"));
            string licenseManager = Touch(Path.Combine("License", "LicenseManager.exe"));
            const string software = @"SOFTWARE\JaldeMex\SoMachine Software";
            const string license = @"SOFTWARE\JaldeMex\License Manager";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(software))
            {
                // The determinant value names the version subkey, and its Install subkey holds the
                // path the finder uses when it is not given a directory.
                key.SetValue("determinant", "V7.1");
                key.CreateSubKey(@"V7.1\Install").SetValue("Path", install);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(license))
            {
                // The license manager uses the same layout, with determinant 2 leading to its
                // Install path.
                key.SetValue("determinant", "2");
                key.CreateSubKey(@"2\Install").SetValue("Path", Path.Combine(directory, "License"));
            }
            try
            {
                // Only the version is given, so both directories come from the registry.
                InstalledToolsFinder finder = new InstalledToolsFinder(new Version(7, 1));

                Assert.Equal(new[] { Path.Combine(install, "Tools", @"DrivesAssistant\DrivesAssistant.exe") }, finder.GetInstalledTools(ToolCategory.ServiceTool).Select(tool => tool.ExecutablePath));
                Assert.Equal(new[] { licenseManager }, finder.GetInstalledTools(ToolCategory.LicenseManagementTool).Select(tool => tool.ExecutablePath));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(software);
                Registry.LocalMachine.DeleteSubKeyTree(license);
            }
        }

        [Fact]
        public void WithoutAVersionTheRuntimeInstallerIsStillFoundThroughTheRegistry()
        {
            string runtimeLoader = Touch(Path.Combine("Vijeo", "RuntimeLoader.exe"));
            const string vijeo = @"SOFTWARE\JaldeMex\Vijeo-Designer62";
            // The WBPATH value under this nested key points at the folder holding
            // RuntimeLoader.exe, which is listed even though the finder has no version.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(vijeo + @"\Vijeo-Frame\Install"))
            {
                key.SetValue("WBPATH", Path.Combine(directory, "Vijeo"));
            }
            try
            {
                InstalledTool[] all = new InstalledToolsFinder().GetInstalledTools();

                Assert.Equal(new[] { runtimeLoader }, all.Where(tool => tool.ToolCategory == ToolCategory.LegacyServiceTool).Select(tool => tool.ExecutablePath));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(vijeo);
            }
        }

        [Fact]
        public void CompanionFilesAndTheWorkingDirectoryHoldNoLegacyServiceTools()
        {
            string install = Path.Combine(directory, "Software");
            // Only a .config companion exists, not the executable itself, so it must not count as
            // the tool.
            Touch(Path.Combine("Software", "V4.3", "LogicBuilder", "Firmware", "Tools", "ATV-IMC", "ATVIMC_Firmware_Loader_2.exe.config"));
            // A RuntimeLoader.exe in the working directory must not be listed either; it is
            // deleted in the finally block.
            File.WriteAllText("RuntimeLoader.exe", "");
            try
            {
                Assert.Empty(new InstalledToolsFinder(install, new Version(4, 3)).GetInstalledTools(ToolCategory.LegacyServiceTool));
            }
            finally
            {
                File.Delete("RuntimeLoader.exe");
            }
        }

    }
}
