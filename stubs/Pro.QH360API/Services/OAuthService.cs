// Stand-in for the ad platform's account sign-in (its OAuth page): an account signs in with its user name
// and the "password" of its file in the local store ({StoreFolder}/{accountId}.json); the answer is the
// account's info and its accessToken (a new one is issued and stored when the file holds none).

using System;
using System.IO;
using Newtonsoft.Json;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Store;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 账户登录（授权）
    /// </summary>
    public class OAuthService
    {
        /// <summary>
        /// 失败码：用户名或密码错误
        /// </summary>
        public const long CodeLoginFailed = 1006;

        /// <summary>
        /// 账户登录：成功时答出账户信息与授权
        /// </summary>
        public APIResult login(string aUserName, string aPassword, out GetInfoType aInfo, out string aAccessToken)
        {
            aInfo = null;
            aAccessToken = null;
            APIResult tResult = new APIResult();
            long tUid = FindAccount(aUserName);
            AccountData tData = tUid > 0 ? AccountStore.Load(tUid) : null;
            if (tData == null || string.IsNullOrEmpty(tData.password) || tData.password != aPassword)
            {
                tResult.Status = ResultStatus.Failure;
                tResult.Failures.Add(new FailureItem() { code = CodeLoginFailed, desc = CodeLoginFailed.ToString(), message = "用户名或密码错误" });
                tResult.ResultCode = (int)CodeLoginFailed;
                return tResult;
            }
            aAccessToken = AccountStore.Use(tUid, true, d =>
            {
                if (string.IsNullOrEmpty(d.accessToken))
                {
                    d.accessToken = Guid.NewGuid().ToString("N");
                }
                return d.accessToken;
            });
            aInfo = new GetInfoType() { uid = tData.uid, userName = tData.userName, companyName = tData.companyName, status = tData.status };
            return tResult;
        }

        /// <summary>
        /// 按用户名（或账户ID）找存储中的账户；没有时为 0
        /// </summary>
        private static long FindAccount(string aUserName)
        {
            if (string.IsNullOrEmpty(aUserName) || !Directory.Exists(APIConfig.StoreFolder))
            {
                return 0;
            }
            foreach (string tFile in Directory.GetFiles(APIConfig.StoreFolder, "*.json"))
            {
                long tUid;
                if (!long.TryParse(Path.GetFileNameWithoutExtension(tFile), out tUid))
                {
                    continue;
                }
                AccountData tData = JsonConvert.DeserializeObject<AccountData>(File.ReadAllText(tFile));
                if (aUserName == tData.userName || aUserName == tUid.ToString())
                {
                    return tUid;
                }
            }
            return 0;
        }
    }
}
