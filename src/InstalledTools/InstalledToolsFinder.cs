namespace Evberen.XO.Utility.InstalledTools
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Microsoft.Win32;
    using JaldeMex.XO.Resources;

    // All access procedures defined in this class need to be checked. These must be updated for each new SoMachine version.

    /// <summary>
    /// Searches for installed tools
    /// </summary>
    public class InstalledToolsFinder
    {
        private readonly string VijeoDesignerRegistryKey = "Vijeo-Designer62";
        private readonly string LicenseManagerRegistryKey = "License Manager";

        private readonly string SoftwareConfigurationToolName = "SOMCM.exe";
        private readonly string LicenseManagerToolName = "LicenseManager.exe";

        private readonly string LicenseManagerSubDir = "JaldeMexLicenseManager";
        private readonly string ATVFirmwareLoaderToolSubDir = "ATV-IMC";
        private readonly string ATVFirmwareLoaderToolNamePattern = @"ATVIMC_Firmware_Loader_.*\.exe$";
        private readonly string ExecLoaderWizardUSBToolSubPath = @"Exec Loader\ExecLoaderWizardUsb.exe";
        private readonly string ExecLoaderWizardSerialToolSubPath = @"Exec Loader Serial\ExecLoaderWizardSerial.exe";
        private readonly string VijeoDesignerRuntimeInstallerToolName = "RuntimeLoader.exe";

        private readonly string DiagnosisToolSubPath = @"Diagnostics\Diagnostics.exe";
        private readonly string ControllerAssistantToolSubPath = @"ControllerAssistant\ControllerAssistant.exe";
        private readonly string DrivesAssistantToolSubPath = @"DrivesAssistant\DrivesAssistant.exe";

        /// <summary>
        /// Maps the two-letter UI language to the tool's command-line argument. Portuguese and
        /// Chinese map to regional variants.
        /// </summary>
        private readonly Dictionary<string, string> ControllerAssistantLanguageParameters = new Dictionary<string, string>()
            {
                { "en", "-language en" },
                { "de", "-language de" },
                { "fr", "-language fr" },
                { "it", "-language it" },
                { "es", "-language es" },
                { "pt", "-language pt-br" },
                { "zh", "-language zh-chs" },
                { "tr", "-language tr" },
            };

        /// <summary>
        /// Only English and German have their own argument. Every other language falls back to
        /// English.
        /// </summary>
        private readonly Dictionary<string, string> DiagnosticsLanguageParameters = new Dictionary<string, string>()
            {
                { "en", "-language en" },
                { "de", "-language de" },
                { "fr", "-language en" },
                { "it", "-language en" },
                { "es", "-language en" },
                { "pt", "-language en" },
                { "zh", "-language en" },
                { "tr", "-language en" },
            };

        private string _informationalVersion;

        private string soMachineSoftwareInstallDirectory;

        /// <summary>
        /// Don't use this constructor for EcoStruxure Machine tools, this will work only for older tools. 
        /// Looks up paths of installed tools according to this behaviour: 
        /// 1. In the registry, thereby first checking the SoMachine version number from the registry. This is primarily for engineering and service tools;
        /// 2. In the assembly's path, assuming all tools will be installed together with SoMachine. This is for software configuration and license management tools.
        /// </summary>
        public InstalledToolsFinder()
        {
            // The version is not set, so the registry lookup is skipped. The directory comes only
            // from the entry assembly.
            this.SetSoMachineInstallationDirectory(null);
        }

        /// <summary>
        /// Don't use this constructor for EcoStruxure Machine tools, this will work only for older tools. 
        /// Looks up paths of installed tools according to this behaviour: 
        /// 1. Using the windows registry to lookup the install path for the specific informational version
        /// 2. Using the assembly location itself
        /// </summary>
        /// <param name="informationalVersion">Version of the SoMachine Software E.G. 15.1.1.3</param>
        public InstalledToolsFinder(Version informationalVersion)
        {
            this._informationalVersion = "V" + informationalVersion.ToString();
            this.SetSoMachineInstallationDirectory(null);
        }

        /// <summary>
        /// Don't use this constructor for EcoStruxure Machine tools, this will work only for older tools. 
        /// Looks up paths of installed tools according to this behaviour: 
        /// 1. Using the gived install path
        /// 2. Using the windows registry to lookup the install path for the specific informational version
        /// 3. Using the assembly location itself
        /// </summary>
        /// <param name="soMachineSoftwareInstallDirectory">Directory in which the soMachine software is installed.</param>
        /// <param name="informationalVersion">Version of the SoMachine Software E.G. 15.1.1.3</param>
        public InstalledToolsFinder(string soMachineSoftwareInstallDirectory, Version informationalVersion)
        {
            this._informationalVersion = "V" + informationalVersion.ToString();
            this.SetSoMachineInstallationDirectory(soMachineSoftwareInstallDirectory);
        }

        /// <summary>
        /// Gets a list of all installed tools
        /// </summary>
        /// <returns>Array of items</returns>
        public InstalledTool[] GetInstalledTools()
        {
            // Categories are queried one at a time in this order, so the output is grouped by
            // category.
            var result = new List<InstalledTool>();
            result.AddRange(this.GetInstalledTools(ToolCategory.EngineeringTool));
            result.AddRange(this.GetInstalledTools(ToolCategory.ServiceTool));
            result.AddRange(this.GetInstalledTools(ToolCategory.LegacyEngineeringTool));
            result.AddRange(this.GetInstalledTools(ToolCategory.LegacyServiceTool));
            result.AddRange(this.GetInstalledTools(ToolCategory.SoftwareConfigurationTool));
            result.AddRange(this.GetInstalledTools(ToolCategory.LicenseManagementTool));
            return result.ToArray();
        }

        /// <summary>
        /// Gets a list of all installed tools for a specified category
        /// </summary>
        /// <param name="category">Tool category (Engineering, Service, SoftwareConfiguration, LicenseManagement) to search for</param>
        /// <returns>List of items - may be empty, but never null</returns>
        public InstalledTool[] GetInstalledTools(ToolCategory category)
        {
            var result = new List<InstalledTool>();
            // HasFlag lets one call request several categories combined.
            if (category.HasFlag(ToolCategory.EngineeringTool))
            {
                result.AddRange(this.GetEngineeringTools());
            }

            if (category.HasFlag(ToolCategory.ServiceTool))
            {
                result.AddRange(this.GetServiceTools());
            }

            if (category.HasFlag(ToolCategory.LegacyEngineeringTool))
            {
                result.AddRange(this.GetLegacyEngineeringTools());
            }

            if (category.HasFlag(ToolCategory.LegacyServiceTool))
            {
                result.AddRange(this.GetLegacyServiceTools());
            }

            if (category.HasFlag(ToolCategory.SoftwareConfigurationTool))
            {
                result.AddRange(this.GetSoftwareConfigurationTools());
            }

            if (category.HasFlag(ToolCategory.LicenseManagementTool))
            {
                result.AddRange(this.GetLicenseManagementTools());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Sets the installation directory
        /// </summary>
        /// <param name="soMachineSoftwareInstallDirectory">Directory soMachine is installed in</param>
        private void SetSoMachineInstallationDirectory(string soMachineSoftwareInstallDirectory)
        {
            // The order of fallbacks matters. An explicit directory wins. The registry is tried
            // only when a version is known. The entry assembly's folder is the last resort. The
            // directory can stay null if there is no entry assembly.
            this.soMachineSoftwareInstallDirectory = soMachineSoftwareInstallDirectory;
            if (string.IsNullOrEmpty(this.soMachineSoftwareInstallDirectory))
            {
                if (this._informationalVersion != null)
                {
                    this.soMachineSoftwareInstallDirectory = this.GetSoMachineSoftwareInstallDirectoryFromRegistry();
                }
            }

            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (string.IsNullOrEmpty(this.soMachineSoftwareInstallDirectory) && entryAssembly != null)
            {
                this.soMachineSoftwareInstallDirectory = Path.GetDirectoryName(entryAssembly.Location);
            }
        }

        /// <summary>
        /// Gets all <see cref="InstalledTool"/> which can be counted as <see cref="ToolCategory.SoftwareConfigurationTool"/>
        /// </summary>
        /// <returns>All registered software configuration tools which are installed on the current machine</returns>
        private IEnumerable<InstalledTool> GetSoftwareConfigurationTools()
        {
            var installedTools = new List<InstalledTool>();

            // Returns an empty list when no install directory could be determined.
            if (this.soMachineSoftwareInstallDirectory == null)
            {
                return installedTools;
            }

            string toolsDirectory = Path.Combine(this.soMachineSoftwareInstallDirectory, "Tools");
            string configurationManagerPath = Path.Combine(toolsDirectory, "ConfigurationManager", this.SoftwareConfigurationToolName);

            if (File.Exists(configurationManagerPath))
            {
                // The configuration manager is the only tool here that is marked to start as
                // administrator.
                installedTools.Add(new InstalledTool(configurationManagerPath, StringResource.ConfigurationManager, ToolCategory.SoftwareConfigurationTool, true));
            }

            return installedTools;
        }

        /// <summary>
        /// Gets all <see cref="InstalledTool"/> items which can be counted as <see cref="ToolCategory.LicenseManagementTool"/>
        /// </summary>
        /// <returns>All registered license management tools which are installed on the current machine</returns>
        private IEnumerable<InstalledTool> GetLicenseManagementTools()
        {
            var installedTools = new List<InstalledTool>();

            // Probing order: the x86 Program Files, then Program Files, then the parent of the
            // install directory, then the registry. The first existing file wins, so at most one
            // entry is added.
            string programFilesx86Directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "JaldeMex");
            string licenseManagerPath = Path.Combine(programFilesx86Directory, this.LicenseManagerSubDir, this.LicenseManagerToolName);
            if (File.Exists(licenseManagerPath))
            {
                installedTools.Add(new InstalledTool(licenseManagerPath, StringResource.LicenseManager, ToolCategory.LicenseManagementTool));
            }
            else
            {
                string programFilesDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "JaldeMex");
                licenseManagerPath = Path.Combine(programFilesDirectory, this.LicenseManagerSubDir, this.LicenseManagerToolName);
                if (File.Exists(licenseManagerPath))
                {
                    installedTools.Add(new InstalledTool(licenseManagerPath, StringResource.LicenseManager, ToolCategory.LicenseManagementTool));
                }
                else
                {
                    // "..\\" is left unresolved inside the path. File.Exists normalizes it to the
                    // parent directory. Without an install directory this probe is skipped.
                    programFilesDirectory = this.soMachineSoftwareInstallDirectory == null ? null : Path.Combine(this.soMachineSoftwareInstallDirectory, "..\\");
                    licenseManagerPath = programFilesDirectory == null ? null : Path.Combine(programFilesDirectory, this.LicenseManagerSubDir, this.LicenseManagerToolName);
                    if (File.Exists(licenseManagerPath))
                    {
                        installedTools.Add(new InstalledTool(licenseManagerPath, StringResource.LicenseManager, ToolCategory.LicenseManagementTool));
                    }
                    else
                    {
                        ////Search the license manager in the default program files path defined in the registry
                        licenseManagerPath = this.GetPathOfLicenseManagerFromRegistry();
                        if (licenseManagerPath != null)
                        {
                            if (File.Exists(licenseManagerPath))
                            {
                                installedTools.Add(new InstalledTool(licenseManagerPath, StringResource.LicenseManager, ToolCategory.LicenseManagementTool));
                            }
                        }
                    }
                }
            }

            return installedTools;
        }

        /// <summary>
        /// Gets the directory in which vijeo-frame is installed from registry
        /// </summary>
        /// <returns>Directory of Vijeo-Frame or empty string</returns>
        private string GetPathOfVijeoFrameDirFromRegistry()
        {
            string keyName = "SOFTWARE\\JaldeMex\\"; // 6.2 version
            RegistryKey reg = null;
            RegistryKey jaldeMexKey = null;
            RegistryKey vijeoDesignerKey = null;
            RegistryKey vijeoFrameKey = null;
            string vijeoFrameDirectory = string.Empty;
            try
            {
                // The 32-bit registry view is forced so a 64-bit process reads the same keys that
                // the 32-bit installers write.
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32); //// 64-bit windows system
                if (reg != null)
                {
                    jaldeMexKey = reg.OpenSubKey(keyName);
                    // A missing JaldeMex key gives null here. The NullReferenceException is caught
                    // and logged.
                    foreach (string subName in jaldeMexKey.GetSubKeyNames())
                    {
                        if (string.Equals(subName, this.VijeoDesignerRegistryKey, StringComparison.OrdinalIgnoreCase))
                        {
                            vijeoDesignerKey = jaldeMexKey.OpenSubKey(subName);
                            foreach (string vijeoDesignerSubName in vijeoDesignerKey.GetSubKeyNames())
                            {
                                if (string.Equals(vijeoDesignerSubName, "Vijeo-Frame", StringComparison.OrdinalIgnoreCase))
                                {
                                    vijeoFrameKey = vijeoDesignerKey.OpenSubKey(vijeoDesignerSubName);
                                    break;
                                }
                            }

                            if (vijeoFrameKey != null)
                            {
                                break;
                            }
                        }
                    }

                    if (vijeoFrameKey != null)
                    {
                        // A missing Install key or WBPATH value throws, and the path stays empty.
                        using (RegistryKey installKey = vijeoFrameKey.OpenSubKey("Install"))
                        {
                            vijeoFrameDirectory = installKey.GetValue("WBPATH").ToString();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Evberen.XO.Utility.Logger.ErrorLog.WriteError(ex, "Registry parsing error in GetPathOfVijeoFrameFromRegistry()!");               
            }
            finally
            {
                if (reg != null)
                {
                    reg.Dispose();
                }

                if (jaldeMexKey != null)
                {
                    jaldeMexKey.Dispose();
                }

                if (vijeoDesignerKey != null)
                {
                    vijeoDesignerKey.Dispose();
                }

                if (vijeoFrameKey != null)
                {
                    vijeoFrameKey.Dispose();
                }
            }

            return vijeoFrameDirectory;
        }

        /// <summary>
        /// Get the path of the license manager tools on the system
        /// </summary>
        /// <returns>Path. null in case of a incorrect environment (eg. admin rights are missing)</returns>
        private string GetPathOfLicenseManagerFromRegistry()
        {
            string keyName = "SOFTWARE\\JaldeMex\\" + this.LicenseManagerRegistryKey;
            object determinant = null;
            RegistryKey reg = null;
            RegistryKey key = null;

            try
            {
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32); //// 64-bit windows system
                if (reg != null)
                {
                    ////look up the determinant in the base LicenseManager key
                    key = reg.OpenSubKey(keyName);
                    if (key == null)
                    {
                        return null;
                    }

                    determinant = key.GetValue("determinant");
                    if (determinant == null)
                    {
                        return null;
                    }

                    ////look up the LicenseManager install directory
                    keyName += "\\" + determinant + "\\Install";
                    // The first key is closed before the variable is reused, so only one key stays
                    // open when the finally block runs.
                    key.Dispose();
                    key = reg.OpenSubKey(keyName);
                    if (key == null)
                    {
                        return null;
                    }

                    determinant = key.GetValue("Path");
                    if (determinant == null)
                    {
                        return null;
                    }
                }
            }
            catch
            {
                //// null return already defined
                determinant = null;
            }
            finally
            {
                if (key != null)
                {
                    key.Dispose();
                }

                if (reg != null)
                {
                    reg.Dispose();
                }
            }

            if (determinant == null)
            {
                return null;
            }

            return Path.Combine(determinant.ToString(), this.LicenseManagerToolName);
        }

        /// <summary>
        /// Get the install directory of the soMachine Software from the registry.
        /// </summary>
        /// <returns>The install directory of the so Machine software</returns>
        private string GetSoMachineSoftwareInstallDirectoryFromRegistry()
        {
            //// In soMachine 50 we have multible install paths. To get the correct one, the determinant has to be looked up and used for the path
            string keyName = "SOFTWARE\\JaldeMex\\SoMachine Software";
            object determinant = null;
            RegistryKey reg = null;
            RegistryKey key = null;

            try
            {
                // Same determinant scheme as the license manager lookup, under the SoMachine key.
                reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32); //// 64-bit windows system
                if (reg != null)
                {
                    ////look up the determinant in the base SoMachine key
                    key = reg.OpenSubKey(keyName);
                    if (key == null)
                    {
                        return null;
                    }

                    determinant = key.GetValue("determinant");
                    if (determinant == null)
                    {
                        return null;
                    }

                    ////look up the SoMachine install directory
                    keyName += "\\" + determinant + "\\Install";
                    key.Dispose();
                    key = reg.OpenSubKey(keyName);
                    if (key == null)
                    {
                        return null;
                    }

                    determinant = key.GetValue("Path");
                    if (determinant == null)
                    {
                        return null;
                    }
                }
            }
            catch
            {
                //// null return already defined
                determinant = null;
            }
            finally
            {
                if (key != null)
                {
                    key.Dispose();
                }

                if (reg != null)
                {
                    reg.Dispose();
                }
            }

            if (determinant == null)
            {
                return null;
            }

            return determinant.ToString();
        }

        /// <summary>
        /// Gets all <see cref="InstalledTool"/> items which can be counted as <see cref="ToolCategory.LegacyServiceTool"/>
        /// </summary>
        /// <returns>All service tools which are installed on the current machine</returns>
        private IEnumerable<InstalledTool> GetLegacyServiceTools()
        {
            var installedTools = new List<InstalledTool>();

            // Without a version, which is the case with the parameterless constructor, there is no
            // version folder, and the tools below it are skipped (File.Exists(null) is false).
            string legacyServiceToolsDirectory = this._informationalVersion == null ? null : Path.Combine(this.soMachineSoftwareInstallDirectory, this._informationalVersion, @"LogicBuilder\Firmware\Tools");
            // Takes the first file in the directory whose full path matches the pattern, ignoring
            // case. Directory order decides between several matches.
            string atvWizardFirmwareLoaderPath = legacyServiceToolsDirectory == null ? null : this.SearchFileInDirectory(Path.Combine(legacyServiceToolsDirectory, this.ATVFirmwareLoaderToolSubDir), this.ATVFirmwareLoaderToolNamePattern);
            string execLoaderWizardUSBPath = legacyServiceToolsDirectory == null ? null : Path.Combine(legacyServiceToolsDirectory, this.ExecLoaderWizardUSBToolSubPath);
            string execLoaderWizardSerialPath = legacyServiceToolsDirectory == null ? null : Path.Combine(legacyServiceToolsDirectory, this.ExecLoaderWizardSerialToolSubPath);
            // Without the registry entry the directory is empty, and the installer is not looked for.
            string vijeoFrameDirectory = this.GetPathOfVijeoFrameDirFromRegistry();
            string vijeoDesignerRuntimeInstallerPath = vijeoFrameDirectory.Length == 0 ? null : Path.Combine(vijeoFrameDirectory, this.VijeoDesignerRuntimeInstallerToolName);

            if (atvWizardFirmwareLoaderPath != null && File.Exists(atvWizardFirmwareLoaderPath))
            {
                installedTools.Add(new InstalledTool(atvWizardFirmwareLoaderPath, StringResource.DownloadATV, ToolCategory.LegacyServiceTool));
            }

            if (File.Exists(execLoaderWizardUSBPath))
            {
                installedTools.Add(new InstalledTool(execLoaderWizardUSBPath, StringResource.DownloadM238, ToolCategory.LegacyServiceTool));
            }

            if (File.Exists(execLoaderWizardSerialPath))
            {
                installedTools.Add(new InstalledTool(execLoaderWizardSerialPath, StringResource.DownloadM238Serial, ToolCategory.LegacyServiceTool));
            }

            if (File.Exists(vijeoDesignerRuntimeInstallerPath))
            {
                installedTools.Add(new InstalledTool(vijeoDesignerRuntimeInstallerPath, StringResource.VijeoDesignerRuntimeInstaller, ToolCategory.LegacyServiceTool));
            }

            return installedTools;
        }

        /// <summary>
        /// Searches for a file in target directory
        /// </summary>
        /// <param name="directory">Search directory</param>
        /// <param name="fileNamePattern">Search file pattern</param>
        /// <returns>File path</returns>
        private string SearchFileInDirectory(string directory, string fileNamePattern)
        {
            if (!Directory.Exists(directory))
            {
                return null;
            }

            try
            {
                string[] fileArray = Directory.GetFiles(directory);
                if (fileArray != null)
                {
                    Regex regex = new Regex(fileNamePattern, RegexOptions.IgnoreCase);
                    foreach (string filePath in fileArray)
                    {
                        if (regex.IsMatch(filePath))
                        {
                            return filePath;
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Gets all <see cref="InstalledTool"/> items which can be counted as <see cref="ToolCategory.LegacyEngineeringTool"/>
        /// </summary>
        /// <returns>All engineering tools which are installed on the current machine</returns>
        private IEnumerable<InstalledTool> GetLegacyEngineeringTools()
        {
            var installedTools = new List<InstalledTool>();
            return installedTools;
        }

        /// <summary>
        /// Gets all <see cref="InstalledTool"/> items which can be counted as <see cref="ToolCategory.ServiceTool"/>
        /// </summary>
        /// <returns>All service tools which are installed on the current machine</returns>
        private IEnumerable<InstalledTool> GetServiceTools()
        {
            var installedTools = new List<InstalledTool>();
            // Returns an empty list when no install directory could be determined.
            if (this.soMachineSoftwareInstallDirectory == null)
            {
                return installedTools;
            }

            string toolsDirectory = Path.Combine(this.soMachineSoftwareInstallDirectory, "Tools");
            string diagnosisPath = Path.Combine(toolsDirectory, this.DiagnosisToolSubPath);
            string controllerAssistantPath = Path.Combine(toolsDirectory, this.ControllerAssistantToolSubPath);
            string drivesAssistantPath = Path.Combine(toolsDirectory, this.DrivesAssistantToolSubPath);

            if (File.Exists(controllerAssistantPath))
            {
                // Only the Controller Assistant and Diagnostics get language arguments.
                installedTools.Add(new InstalledTool(controllerAssistantPath, StringResource.ControllerAssistant, ToolCategory.ServiceTool, false, this.ControllerAssistantLanguageParameters));
            }

            if (File.Exists(diagnosisPath))
            {
                installedTools.Add(new InstalledTool(diagnosisPath, StringResource.Diagnostics, ToolCategory.ServiceTool, false, this.DiagnosticsLanguageParameters));
            }

            if (File.Exists(drivesAssistantPath))
            {
                installedTools.Add(new InstalledTool(drivesAssistantPath, StringResource.DrivesAssistant, ToolCategory.ServiceTool));
            }

            return installedTools;
        }

        /// <summary>
        /// Gets all <see cref="InstalledTool"/> items which can be counted as <see cref="ToolCategory.EngineeringTool"/>
        /// </summary>
        /// <returns>All engineering tools which are installed on the current machine</returns>
        private IEnumerable<InstalledTool> GetEngineeringTools()
        {
            var installedTools = new List<InstalledTool>();
            if (this.soMachineSoftwareInstallDirectory == null)
            {
                return installedTools;
            }

            // Each top-level "V*" folder whose text after "V", up to the first space, parses as a
            // Version counts as an installed engineering version. The folder itself is recorded as
            // the path, not an executable.
            string[] directories = Directory.GetDirectories(this.soMachineSoftwareInstallDirectory, "V*", SearchOption.TopDirectoryOnly);
            foreach (string absolutePath in directories)
            {
                string[] splittedRelativePath = Path.GetFileName(absolutePath).Split(' ');
                string versionString = splittedRelativePath[0].Substring(1);

                Version version;

                if (Version.TryParse(versionString, out version))
                {
                    string distribution = string.Empty;
                    if (splittedRelativePath.Length > 1)
                    {
                        // An optional second word becomes part of the display name. For example,
                        // "V4.3 Logic" gives "SoMachine Logic V4.3". Words after the second are
                        // dropped.
                        distribution = string.Format(" {0}", splittedRelativePath[1]);
                    }

                    var newTool = new InstalledTool(absolutePath, string.Format("SoMachine{0} {1}", distribution, splittedRelativePath[0]), ToolCategory.EngineeringTool);
                    installedTools.Add(newTool);
                }
            }

            return installedTools;
        }
    }
}
