namespace Evberen.XO.Utility.VerifySignature.Misc
{
    /// <summary>
    /// How an unmanaged block was allocated, so that it is freed with the matching call.
    /// </summary>
    internal enum AllocMethod
    {
        HGlobal,
        CoTaskMem
    }
}
