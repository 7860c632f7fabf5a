// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.Tracking.model
{
    /// <summary>
    /// 统计用的产品编号
    /// </summary>
    public enum EProductCode
    {
    }
}
