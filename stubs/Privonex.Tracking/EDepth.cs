// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.Tracking
{
    /// <summary>
    /// 点击所在的层级
    /// </summary>
    public enum EDepth
    {
        DEPTH_0,
        Level1,
        Branch,
        Layer3_ModuleTabFirst,
        CurrentModuleCode,
        Full,
        HIGH,
        VIEW,
        Prompt,
        功能,
        文件列表,
        B1
    }
}
