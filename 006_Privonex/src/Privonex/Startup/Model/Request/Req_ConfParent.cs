namespace Privonex.Startup.Model.Request
{
    /// <summary>
    /// Holds the same identity and version fields as Req_Parent without ClientId and OsId, and does
    /// not derive from it.
    /// </summary>
    public class Req_ConfParent
    {
        public Req_ConfParent()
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
        /// 软体版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 代码库版本
        /// </summary>
        public string sdkversion { get; set; }
    }
}
