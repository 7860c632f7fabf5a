using Privonex.MainSDK.Models;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// 代理用户的帐户数限制提示：与 AccountCountLimit 同一窗口（限制数取自 QH360 权限）
    /// </summary>
    public class AgentAccountCountLimit : AccountCountLimit
    {
        public AgentAccountCountLimit(ResGetInfo aInfo) : base(aInfo)
        {
        }
    }
}
