namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// The mode the user works in.
    /// </summary>
    public enum UserMode
    {
    }
}
