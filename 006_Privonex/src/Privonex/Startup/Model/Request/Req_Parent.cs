using System;

namespace Privonex.Startup.Model.Request
{
    /// <summary>
    /// Marked serializable; the config request type has no such mark.
    /// </summary>
    [Serializable]
    public class Req_Parent
    {
        /// <summary>
        /// A public parameterless constructor lets serializers create the type.
        /// </summary>
        public Req_Parent()
        {
        }


        /// <summary>
        /// 请求id
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// 数字玩家id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 客户端id
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// 操作系统id
        /// </summary>
        public string OsId { get; set; }

        /// <summary>
        /// 软体版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 代码库版本
        /// </summary>
        public string sdkversion { get; set; }
    }
}
