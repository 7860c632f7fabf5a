// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK
{
    /// <summary>
    /// 接口结果头
    /// </summary>
    public class ResutHeader
    {
        public EResutStatus Status { get; set; }

        public string Desc { get; set; }

        public ResutFalure[] Falures { get; set; }

        /// <summary>
        /// 失败项
        /// </summary>
        public class ResutFalure
        {
            public long Code { get; set; }

            public string Mess { get; set; }
        }
    }
}
