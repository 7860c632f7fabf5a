// Stand-in for the ad platform's API client: the agent (manager) login over the local store.
// An agent is a file {StoreFolder}/managers/{userName}.json holding its "password" and the ids of its
// customer accounts ("customers"); each customer's userName and accessToken come from its account file.

using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Store;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 代理（管家）登录
    /// </summary>
    public class ManagerService
    {
        /// <summary>
        /// 失败码：代理名或密码错误
        /// </summary>
        public const long CodeLoginFailed = 1006;

        /// <summary>
        /// 代理的存储文件
        /// </summary>
        public class ManagerData
        {
            public string password { get; set; }

            public List<long> customers { get; set; } = new List<long>();
        }

        public static string ManagerFile(string aUserName)
        {
            return Path.Combine(APIConfig.StoreFolder, "managers", aUserName + ".json");
        }

        /// <summary>
        /// 代理登录：成功时答出代理下的客户账户（ID、名称、授权）
        /// </summary>
        public APIResult login(string aUserName, string aPassword, out ManagerLoginType aResponse)
        {
            aResponse = null;
            APIResult tResult = new APIResult();
            ManagerData tManager = null;
            if (!string.IsNullOrEmpty(aUserName) && aUserName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(ManagerFile(aUserName)))
            {
                tManager = JsonConvert.DeserializeObject<ManagerData>(File.ReadAllText(ManagerFile(aUserName)));
            }
            if (tManager == null || tManager.password != aPassword)
            {
                tResult.Status = ResultStatus.Failure;
                tResult.Failures.Add(new FailureItem() { code = CodeLoginFailed, desc = CodeLoginFailed.ToString(), message = "代理名或密码错误" });
                tResult.ResultCode = (int)CodeLoginFailed;
                return tResult;
            }
            aResponse = new ManagerLoginType() { customerList = new List<ManagerLoginItem>() };
            foreach (long tUid in tManager.customers ?? new List<long>())
            {
                AccountData tData = AccountStore.Use(tUid, false, d => d);
                aResponse.customerList.Add(new ManagerLoginItem() { uid = tUid, userName = tData.userName, accessToken = tData.accessToken });
            }
            return tResult;
        }
    }
}
