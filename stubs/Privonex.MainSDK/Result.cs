// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK
{
    /// <summary>
    /// 接口结果
    /// </summary>
    public class Result<T>
    {
        public EResutStatus Status { get; set; }

        public ResutHeader Header { get; set; }

        public T Body { get; set; }

        /// <summary>
        /// 置为失败，带一条失败项
        /// </summary>
        public void SetErro(EResutStatus aStatus, int aCode, string aMess)
        {
            Status = aStatus;
            Header = new ResutHeader()
            {
                Status = aStatus,
                Desc = aMess,
                Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Code = aCode, Mess = aMess } }
            };
        }

        /// <summary>
        /// 第一条失败信息，没有时为空串
        /// </summary>
        public string GetFirstErroMsg()
        {
            if (Header == null || Header.Falures == null || Header.Falures.Length == 0 || Header.Falures[0] == null)
            {
                return string.Empty;
            }
            return Header.Falures[0].Mess ?? string.Empty;
        }

        internal static Result<T> Ok(T aBody)
        {
            return new Result<T>() { Status = EResutStatus.Success, Body = aBody, Header = new ResutHeader() { Status = EResutStatus.Success } };
        }

        internal static Result<T> Fail(EResutStatus aStatus, int aCode, string aMess)
        {
            Result<T> _Result = new Result<T>();
            _Result.SetErro(aStatus, aCode, aMess);
            return _Result;
        }
    }
}
