namespace Evberen.XO.Utility.Versioning
{
    /// <summary>
    /// Release stage of a software version, from the earliest to the final one.
    /// </summary>
    public enum ReleaseType
    {
        TestCandidate,
        Alpha,
        Beta,
        ReleaseCandidate,
        Release
    }
}
