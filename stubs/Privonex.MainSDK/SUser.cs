// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK
{
    /// <summary>
    /// 登录会话（进程内唯一）
    /// </summary>
    public class SUser
    {
        /// <summary>
        /// 当前会话
        /// </summary>
        public static SUser SUserInfo { get; } = new SUser();

        private readonly object sessionLock = new object();

        private ResGetInfo user = null;

        /// <summary>
        /// 登录用户的编号，未登录时为 0
        /// </summary>
        internal long UserId
        {
            get { lock (sessionLock) { return user == null ? 0 : user.Id; } }
        }

        internal bool IsLogon
        {
            get { return UserId != 0; }
        }

        /// <summary>
        /// 登录用户名，未登录时为 aDefault
        /// </summary>
        public string GetUName(string aDefault)
        {
            lock (sessionLock)
            {
                return user == null || string.IsNullOrEmpty(user.UName) ? aDefault : user.UName;
            }
        }

        internal void SetUser(ResGetInfo aUser)
        {
            lock (sessionLock)
            {
                user = aUser;
            }
        }
    }
}
