// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.Tracking.model
{
    /// <summary>
    /// 功能
    /// </summary>
    public enum EFunctionCode
    {
        IMPORT_ACCOUNT
    }
}
