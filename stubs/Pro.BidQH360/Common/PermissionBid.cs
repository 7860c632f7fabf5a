// Stand-in for the separate bidding product: its permission record (read from the sign-in's permission details).

namespace Pro.BidQH360.DAL.Local.SysData.Roles
{
    /// <summary>
    /// 竞价权限
    /// </summary>
    public class PermissionBid
    {
        /// <summary>
        /// 可竞价的账户数
        /// </summary>
        public int AccountCount { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public string ExpireTime { get; set; }

        public override string ToString()
        {
            return "账户数 " + AccountCount + (string.IsNullOrEmpty(ExpireTime) ? "" : "，到期 " + ExpireTime);
        }
    }
}
