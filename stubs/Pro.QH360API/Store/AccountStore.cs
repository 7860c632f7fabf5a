// Stand-in for the ad platform's API client: the local store that plays the platform's side.
// One JSON file per account ({StoreFolder}/{accountId}.json) holds the account's settings, its objects
// (plans, groups, keywords, creatives, sublinks, mobile sublinks, phones, extension ads) and the report
// figures; the whole-account export files go to {StoreFolder}/files.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;

namespace Pro.QH360API.Store
{
    /// <summary>
    /// 一个账户的数据（存储文件的内容）
    /// </summary>
    public class AccountData
    {
        public long uid { get; set; }

        /// <summary>
        /// 不为空时调用的 accessToken 必须与之相同
        /// </summary>
        public string accessToken { get; set; }

        public string userName { get; set; }

        /// <summary>
        /// 账户登录（OAuthService.login）的密码；为空时不能登录
        /// </summary>
        public string password { get; set; }

        public string companyName { get; set; }

        public double balance { get; set; }

        public double budget { get; set; }

        public double mvBudget { get; set; }

        public double appBudget { get; set; }

        public int status { get; set; }

        public string allowDomain { get; set; }

        public string allowMobileDomain { get; set; }

        public string industry1 { get; set; }

        public string industry2 { get; set; }

        public string allowDevice { get; set; }

        public int isMedical { get; set; }

        public string agency { get; set; }

        public string category { get; set; }

        public string email { get; set; }

        public string resources { get; set; }

        public List<string> excludeIpList { get; set; } = new List<string>();

        /// <summary>
        /// 下一个分配的对象ID
        /// </summary>
        public long nextId { get; set; } = 1000;

        /// <summary>
        /// 配额计数日期与已用次数
        /// </summary>
        public string quotaDate { get; set; }

        public long quotaUsed { get; set; }

        /// <summary>
        /// 对象：种类（campaign、group、keyword、creative、sublink、mobileSublink、phone、fengwu）→ 对象列表
        /// </summary>
        public Dictionary<string, List<JObject>> objects { get; set; } = new Dictionary<string, List<JObject>>();

        /// <summary>
        /// 报告数字
        /// </summary>
        public List<FigureItem> figures { get; set; } = new List<FigureItem>();

        public List<JObject> List(string aKind)
        {
            List<JObject> tList;
            if (!this.objects.TryGetValue(aKind, out tList))
            {
                tList = new List<JObject>();
                this.objects[aKind] = tList;
            }
            return tList;
        }

        public JObject Find(string aKind, long aId)
        {
            return List(aKind).FirstOrDefault(o => (long?)o["id"] == aId);
        }

        public long NewId()
        {
            this.nextId = this.nextId + 1;
            return this.nextId;
        }
    }

    /// <summary>
    /// 报告数字：一天、一种设备、一个对象（关键词、创意或子链）的展示、点击、消费，
    /// 可带搜索词、地域、城市与无效点击
    /// </summary>
    public class FigureItem
    {
        /// <summary>
        /// 日期 yyyy-MM-dd
        /// </summary>
        public string date { get; set; }

        /// <summary>
        /// pc 或 mobile
        /// </summary>
        public string device { get; set; }

        public long keywordId { get; set; }

        public long creativeId { get; set; }

        public long sublinkId { get; set; }

        public long views { get; set; }

        public long clicks { get; set; }

        public double totalCost { get; set; }

        public double avgPosition { get; set; }

        public string queryword { get; set; }

        public string triggerType { get; set; }

        public long regionId { get; set; }

        public string regionName { get; set; }

        public long cityId { get; set; }

        public string cityName { get; set; }

        public string provinceName { get; set; }

        public long invalidClicks { get; set; }

        public double invalidCost { get; set; }
    }

    /// <summary>
    /// 本地存储的读写
    /// </summary>
    public static class AccountStore
    {
        private static readonly object mLock = new object();

        public static string AccountFile(long aUid)
        {
            return Path.Combine(APIConfig.StoreFolder, aUid + ".json");
        }

        public static string FilesFolder()
        {
            return Path.Combine(APIConfig.StoreFolder, "files");
        }

        /// <summary>
        /// 在锁内读出账户数据，执行操作；aSave 为真时写回
        /// </summary>
        public static T Use<T>(long aUid, bool aSave, Func<AccountData, T> aWork)
        {
            lock (mLock)
            {
                AccountData tData = Load(aUid);
                T tResult = aWork(tData);
                if (aSave)
                {
                    Save(tData);
                }
                return tResult;
            }
        }

        public static AccountData Load(long aUid)
        {
            string tPath = AccountFile(aUid);
            if (!File.Exists(tPath))
            {
                return new AccountData() { uid = aUid, userName = aUid.ToString(), status = 1 };
            }
            AccountData tData = JsonConvert.DeserializeObject<AccountData>(File.ReadAllText(tPath));
            tData.uid = aUid;
            return tData;
        }

        public static void Save(AccountData aData)
        {
            Directory.CreateDirectory(APIConfig.StoreFolder);
            string tPath = AccountFile(aData.uid);
            string tTemp = tPath + ".tmp";
            File.WriteAllText(tTemp, JsonConvert.SerializeObject(aData, Formatting.Indented));
            File.Move(tTemp, tPath, true);
        }
    }
}
