namespace Evberen.XO.Utility.InstalledTools
{
    using System.Collections.Generic;

    /// <summary>
    /// Describes one installed and executable tool
    /// </summary>
    public class InstalledTool
    {
        /// <summary>
        /// Creates an item.
        /// </summary>
        /// <param name="executablePath">Path to the tool's executable</param>
        /// <param name="toolDisplayName">Name to show for this tool</param>
        /// <param name="toolCategory">Tool category (software configuration, engineering, service)</param>
        /// <param name="adminRightsRequired">Whether to start the tool as administrator</param>
        public InstalledTool(
            string executablePath,
            string toolDisplayName,
            ToolCategory toolCategory,
            bool adminRightsRequired = false,
            Dictionary<string, string> localizationParameters = null)
        {
            this.ExecutablePath = executablePath;
            this.ToolDisplayName = toolDisplayName;
            this.ToolCategory = toolCategory;
            this.AdminRightsRequired = adminRightsRequired;
            // The reference is stored as is. Null means no language arguments are added.
            this.LocalizationParameters = localizationParameters;
        }

        /// <summary>
        /// Path to the tool's executable
        /// </summary>
        public string ExecutablePath { get; private set; }

        /// <summary>
        /// Name to show for this tool
        /// </summary>
        public string ToolDisplayName { get; private set; }

        /// <summary>
        /// Tool category (software configuration, engineering, service)
        /// </summary>
        public ToolCategory ToolCategory { get; private set; }

        /// <summary>
        /// Whether to start the tool as administrator
        /// </summary>
        public bool AdminRightsRequired { get; private set; }

        /// <summary>
        /// Language parameters which needs to be added when starting the tool
        /// </summary>
        public Dictionary<string, string> LocalizationParameters { get; private set; }

        /// <summary>
        /// Debug output
        /// </summary>
        /// <returns>string representation of this object</returns>
        public override string ToString()
        {
            return string.Format("{0}: {1} ('{2}')", this.ToolCategory, this.ToolDisplayName, this.ExecutablePath);
        }
    }
}
