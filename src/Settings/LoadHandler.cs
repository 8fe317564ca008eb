namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// Handles the events raised before a settings document is loaded or saved.
    /// </summary>
    public delegate void LoadHandler(object sender, LoadSaveArgs args);
}
