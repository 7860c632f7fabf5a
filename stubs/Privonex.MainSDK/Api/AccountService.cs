// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;
using System.Linq;
using Privonex.MainSDK.Local;
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 帐户服务：令牌、公司与行业、登录名与密码（都在登录用户的帐户记录里），上报的资料
    /// </summary>
    public class AccountService : ServiceBase
    {
        /// <summary>
        /// 所问帐户的令牌（只答绑定在登录用户下、有令牌的帐户；各令牌类型答法相同）
        /// </summary>
        public Result<List<ResDJToken>> DianjingTokens(AccountDJTokens aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                if (aRequest == null || aRequest.Accids == null)
                {
                    return Result<List<ResDJToken>>.Fail(EResutStatus.Failure, CodeInvalid, "请求无效");
                }
                List<ResDJToken> _List = aUser.Accounts.Where(c => aRequest.Accids.Contains(c.AccID) && !string.IsNullOrEmpty(c.AccessToken))
                    .Select(c => new ResDJToken() { Aid = c.AccID, AT = c.AccessToken }).ToList();
                return Result<List<ResDJToken>>.Ok(_List);
            });
        }

        /// <summary>
        /// 所问帐户的公司与行业（用户文件里帐户记录的 CompanyName/Industry1/Industry2）
        /// </summary>
        public Result<List<ResDJInfo>> DianjingInfo(AccountDJInfo aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                if (aRequest == null || aRequest.Accids == null)
                {
                    return Result<List<ResDJInfo>>.Fail(EResutStatus.Failure, CodeInvalid, "请求无效");
                }
                List<ResDJInfo> _List = aUser.Accounts.Where(c => aRequest.Accids.Contains(c.AccID))
                    .Select(c => new ResDJInfo() { aid = c.AccID, company = c.CompanyName, industry1 = c.Industry1, industry2 = c.Industry2 }).ToList();
                return Result<List<ResDJInfo>>.Ok(_List);
            });
        }

        /// <summary>
        /// 记下帐户的登录名和密码
        /// </summary>
        public Result<object> DianjingAdd(AccountDJAddLogon aRequest)
        {
            return ChangeAsUser<object>((aData, aUser) =>
            {
                StoreAccount _Account = aRequest == null ? null : aUser.Accounts.FirstOrDefault(c => c.AccID == aRequest.AccId);
                if (_Account == null)
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "帐户未绑定");
                }
                _Account.LName = aRequest.LogonName;
                _Account.Pwd = aRequest.LogonPwd;
                return Result<object>.Ok(null);
            });
        }

        /// <summary>
        /// 上报帐户资料：记在登录用户的 Reports 里（只留最近的 StoreUser.MaxReports 条）
        /// </summary>
        public Result<object> SetDingjingInfo(DJ_Info aInfo)
        {
            return ChangeAsUser<object>((aData, aUser) =>
            {
                if (aInfo == null)
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "资料为空");
                }
                aUser.Reports.Add(aInfo);
                if (aUser.Reports.Count > StoreUser.MaxReports)
                {
                    aUser.Reports.RemoveRange(0, aUser.Reports.Count - StoreUser.MaxReports);
                }
                return Result<object>.Ok(null);
            });
        }
    }
}
