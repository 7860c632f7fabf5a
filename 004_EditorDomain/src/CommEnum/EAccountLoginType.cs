/*
 * Account login roles: Client is labelled customer service, Manager is labelled agent.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EAccountLoginType
    {
        [AttachBinderData("客服")]
        Client,
        [AttachBinderData("代理商")]
        Manager,
    }
}
