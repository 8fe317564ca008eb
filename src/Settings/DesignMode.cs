namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// The design mode flag of the application.
    /// </summary>
    public enum DesignMode
    {
    }
}
