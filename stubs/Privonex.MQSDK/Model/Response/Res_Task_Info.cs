// Stand-in for the Privonex message-queue SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.MQSDK.Model.Response
{
    /// <summary>
    /// 推送的任务
    /// </summary>
    public class Res_Task_Info
    {
    }
}
