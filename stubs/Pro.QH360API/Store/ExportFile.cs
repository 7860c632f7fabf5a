// Stand-in for the ad platform's API client: writes the whole-account export file that
// getAllObjects/getFileState hand out (a gzip-compressed JSON document, see README).

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pro.QH360API.Store
{
    /// <summary>
    /// 整户导出文件
    /// </summary>
    public static class ExportFile
    {
        /// <summary>
        /// 存储中的对象种类 → 导出文件中的列表名
        /// </summary>
        private static readonly string[][] mLists = new string[][]
        {
            new string[] { "campaign", "campaignList" },
            new string[] { "group", "groupList" },
            new string[] { "keyword", "keywordList" },
            new string[] { "creative", "creativeList" },
            new string[] { "sublink", "sublinkList" },
            new string[] { "mobileSublink", "mobileSublinkList" },
            new string[] { "phone", "phoneList" },
            new string[] { "fengwu", "fengwuList" }
        };

        public static string PathOf(string aFileId)
        {
            return Path.Combine(AccountStore.FilesFolder(), aFileId + ".json.gz");
        }

        /// <summary>
        /// 写出账户（或所选计划）的全部对象，返回文件ID
        /// </summary>
        public static string Write(AccountData aData, List<long> aPlanIds, int aIsDownloadFengWu)
        {
            string tFileId = aData.uid + "-" + Guid.NewGuid().ToString("N");
            JObject tRoot = new JObject();
            tRoot["fileId"] = tFileId;
            tRoot["accountId"] = aData.uid;
            tRoot["createTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            tRoot["isDownloadFengWu"] = aIsDownloadFengWu;
            HashSet<long> tPlans = (aPlanIds == null || aPlanIds.Count == 0) ? null : new HashSet<long>(aPlanIds);
            foreach (string[] tList in mLists)
            {
                if (tList[0] == "fengwu" && aIsDownloadFengWu == 0)
                {
                    continue;
                }
                IEnumerable<JObject> tItems = aData.List(tList[0]);
                if (tPlans != null)
                {
                    string tPlanKey = tList[0] == "campaign" ? "id" : "campaignId";
                    tItems = tItems.Where(o => tPlans.Contains((long?)o[tPlanKey] ?? 0));
                }
                tRoot[tList[1]] = new JArray(tItems.Select(o => (JObject)o.DeepClone()));
            }
            Directory.CreateDirectory(AccountStore.FilesFolder());
            byte[] tJson = Encoding.UTF8.GetBytes(tRoot.ToString(Formatting.None));
            using (FileStream tFile = File.Create(PathOf(tFileId)))
            using (GZipStream tZip = new GZipStream(tFile, CompressionLevel.Optimal))
            {
                tZip.Write(tJson, 0, tJson.Length);
            }
            return tFileId;
        }

        public static string Md5Of(string aPath)
        {
            using (MD5 tMd5 = MD5.Create())
            using (FileStream tFile = File.OpenRead(aPath))
            {
                return Convert.ToHexString(tMd5.ComputeHash(tFile)).ToLowerInvariant();
            }
        }
    }
}
