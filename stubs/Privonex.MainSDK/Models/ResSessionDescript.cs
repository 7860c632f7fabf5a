// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 会话说明
    /// </summary>
    public class ResSessionDescript
    {
        public string Title { get; set; }
    }
}
