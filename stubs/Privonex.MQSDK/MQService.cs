// Stand-in for the Privonex message-queue SDK (an outside service that can't be had here): only the members the callers use; it only logs.
using System;
using System.Diagnostics;
using Privonex.MainSDK;
using Privonex.MQSDK.Model.Response;

namespace Privonex.MQSDK
{
    /// <summary>
    /// 消息推送：替身不连任何消息服务，只记下初始化；不会有任务推来
    /// </summary>
    public static class MQService
    {
        internal static long UserId { get; private set; }

        internal static EProduct Product { get; private set; }

        internal static string Version { get; private set; }

        internal static Action<Res_Task_Info> TaskReceived { get; private set; }

        public static void Initialize(long aUserId, EProduct aProduct, string aVersion, Action<Res_Task_Info> aTaskReceived)
        {
            UserId = aUserId;
            Product = aProduct;
            Version = aVersion;
            TaskReceived = aTaskReceived;
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + string.Format(" [Privonex.MQSDK] Initialize uid={0} product={1} version={2}", aUserId, aProduct, aVersion));
        }
    }
}
