// Stand-in for the ad platform's API client: the account service over the local store
// (account info, budget, excluded IPs, the whole-account export file).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Store;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 账户服务
    /// </summary>
    public class AccountService : ServiceBase
    {
        public AccountService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        /// <summary>
        /// 获取账户信息；结果的 Data 是信息的 JSON 文本
        /// </summary>
        public APIResult getInfo(out GetInfoType aResponse)
        {
            GetInfoType tInfo = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tInfo = new GetInfoType()
                {
                    uid = tData.uid,
                    userName = tData.userName,
                    companyName = tData.companyName,
                    balance = tData.balance,
                    budget = tData.budget,
                    mvBudget = tData.mvBudget,
                    appBudget = tData.appBudget,
                    status = tData.status,
                    allowDomain = tData.allowDomain,
                    allowMobileDomain = tData.allowMobileDomain,
                    industry1 = tData.industry1,
                    industry2 = tData.industry2,
                    allowDevice = tData.allowDevice,
                    isMedical = tData.isMedical,
                    agency = tData.agency,
                    category = tData.category,
                    email = tData.email,
                    resources = tData.resources
                };
                tRes.Data = JsonConvert.SerializeObject(tInfo);
                return false;
            });
            aResponse = tInfo;
            if (tInfo != null && APICommon.AccountGetInfoCallback != null)
            {
                APICommon.AccountGetInfoCallback(tInfo);
            }
            return tResult;
        }

        /// <summary>
        /// 检查授权时获取账户信息（与 getInfo 相同，不回调）
        /// </summary>
        public APIResult getInfoForTest(out GetInfoType aResponse)
        {
            GetInfoType tInfo = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tInfo = new GetInfoType() { uid = tData.uid, userName = tData.userName, companyName = tData.companyName, balance = tData.balance, budget = tData.budget, status = tData.status };
                tRes.Data = JsonConvert.SerializeObject(tInfo);
                return false;
            });
            aResponse = tInfo;
            return tResult;
        }

        /// <summary>
        /// 账户下全部计划的ID
        /// </summary>
        public APIResult getCampaignIdList(out GetCampaignIdListType aResponse)
        {
            GetCampaignIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new GetCampaignIdListType() { campaignIdList = tData.List("campaign").Select(o => (long)o["id"]).ToList() };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult getExcludeIp(out GetExcludeIpType aResponse)
        {
            GetExcludeIpType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new GetExcludeIpType() { excludeIpList = new List<string>(tData.excludeIpList ?? new List<string>()) };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult updateBudget(double aBudget, out UpdateBudgetType aResponse)
        {
            UpdateBudgetType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aBudget < 0)
                {
                    AddFailure(tRes, tData.uid, CodeParameter, "预算不能小于0");
                    return false;
                }
                tData.budget = aBudget;
                tResponse = new UpdateBudgetType() { budget = aBudget };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 更新排除IP：JSON 列表或逗号、换行分隔的文本
        /// </summary>
        public APIResult updateExcludeIp(string aExcludeIps, out UpdateExcludeIpType aResponse)
        {
            UpdateExcludeIpType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                List<string> tList;
                string tText = (aExcludeIps ?? "").Trim();
                if (tText.StartsWith("["))
                {
                    tList = JsonConvert.DeserializeObject<List<string>>(tText);
                }
                else
                {
                    tList = tText.Split(new char[] { ',', '\n', '\r', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                }
                tData.excludeIpList = tList;
                tResponse = new UpdateExcludeIpType() { excludeIpList = tList };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 生成整户（或所选计划）导出文件
        /// </summary>
        public APIResult getAllObjects(List<long> aPlanIds, int aIsDownloadFengWu, out GetAllObjectsType aResponse)
        {
            GetAllObjectsType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aPlanIds != null)
                {
                    foreach (long tId in aPlanIds)
                    {
                        if (tData.Find("campaign", tId) == null)
                        {
                            AddFailure(tRes, tId, CodeNotFound, "计划不存在：" + tId);
                            return false;
                        }
                    }
                }
                tResponse = new GetAllObjectsType() { fileId = ExportFile.Write(tData, aPlanIds, aIsDownloadFengWu) };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 导出文件状态：文件已写出为 success，已删除为 expired，不是本账户的为 failed
        /// </summary>
        public APIResult getFileState(string aFileId, out GetFileStateType aResponse)
        {
            GetFileStateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (string.IsNullOrEmpty(aFileId) || !aFileId.StartsWith(tData.uid + "-") || aFileId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    AddFailure(tRes, 0, CodeNotFound, "文件不存在：" + aFileId);
                    tResponse = new GetFileStateType() { isGenerated = "failed" };
                    return false;
                }
                string tPath = ExportFile.PathOf(aFileId);
                if (!File.Exists(tPath))
                {
                    tResponse = new GetFileStateType() { isGenerated = "expired" };
                    return false;
                }
                tResponse = new GetFileStateType()
                {
                    isGenerated = "success",
                    fileMd5 = ExportFile.Md5Of(tPath),
                    filePath = new Uri(Path.GetFullPath(tPath)).AbsoluteUri,
                    fileSize = new FileInfo(tPath).Length
                };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }
    }
}
