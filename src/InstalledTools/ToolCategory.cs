namespace Evberen.XO.Utility.InstalledTools
{
    using System;

    /// <summary>
    /// Tool categories; several can be combined to search for them at once.
    /// </summary>
    [Flags]
    public enum ToolCategory
    {
        EngineeringTool = 1,
        ServiceTool = 2,
        LegacyEngineeringTool = 4,
        LegacyServiceTool = 8,
        SoftwareConfigurationTool = 16,
        LicenseManagementTool = 32
    }
}
