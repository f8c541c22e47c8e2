using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Underlay
{
    /// <summary>
    /// Error codes the host raises for underlays, compared with an exception's ErrorStatus.
    /// </summary>
    internal static class ReturnCodes
    {
        // An underlay item that holds nothing to show.
        public const int IDS_ERROR_UNDERLAY_BROKEN_REFERENCE_EXCEPTION = (int)ErrorStatus.BrokenUnderlayReference;
    }
}
