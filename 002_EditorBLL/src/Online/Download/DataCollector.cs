using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Newtonsoft.Json.Linq;

namespace Editor.BLL.Online.Download
{
    /// <summary>
    /// 把整户导出文件（JSON）写入账户数据库：计划、推广组、关键词、创意、子链、移动子链、电话。
    /// 整户下载（或清除其他数据）先清空这些表，否则只替换所选计划及其下级；全部写入在一个事务中，失败则回滚。
    /// </summary>
    public class DataCollector
    {
        #region      字段      

        private TaskCommand task = null;

        private DownloadSelectInfo selectInfo = null;

        private string filePath = "";

        /// <summary>
        /// 每写入一行回调（已写入数，总数，数据类型）
        /// </summary>
        private Action<double, double, EDataType> savedCallback = null;

        private double savedCount = 0;

        private double totalCount = 0;

        private Dictionary<long, long> planUUIDs = new Dictionary<long, long>();

        private Dictionary<long, MGroup> groups = new Dictionary<long, MGroup>();

        #endregion

        #region      构造方法      

        public DataCollector(TaskCommand aComm, DownloadSelectInfo aSelectInfo, string aFilePath, Action<double, double, EDataType> aCallback)
        {
            this.task = aComm;
            this.selectInfo = aSelectInfo;
            this.filePath = aFilePath;
            this.savedCallback = aCallback;
        }

        #endregion

        #region      方法      

        /// <summary>
        /// 写入数据；取消、读文件失败或写入失败时回滚并返回 false
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Collect()
        {
            return DBHelper.RunInTransaction(this.task.Key, _Conn =>
            {
                JObject _Root = JObject.Parse(File.ReadAllText(this.filePath));
                List<JObject> _Plans = GetList(_Root, "campaignList");
                List<JObject> _Groups = GetList(_Root, "groupList");
                List<JObject> _Keywords = GetList(_Root, "keywordList");
                List<JObject> _Ideas = GetList(_Root, "creativeList");
                List<JObject> _Sublinks = GetList(_Root, "sublinkList");
                List<JObject> _MobileSublinks = GetList(_Root, "mobileSublinkList");
                List<JObject> _Phones = GetList(_Root, "phoneList");
                this.totalCount = _Plans.Count + _Groups.Count + _Keywords.Count + _Ideas.Count + _Sublinks.Count + _MobileSublinks.Count + _Phones.Count;

                ClearLocal(_Conn);

                List<MPlan> _PlanRows = new List<MPlan>();
                foreach (JObject _Item in _Plans)
                {
                    _PlanRows.Add(ToPlan(_Item));
                }
                Save(BPlan.Insert(_Conn, _PlanRows), _PlanRows.Count, EDataType.Plan);

                List<MGroup> _GroupRows = new List<MGroup>();
                foreach (JObject _Item in _Groups)
                {
                    _GroupRows.Add(ToGroup(_Item));
                }
                Save(BGroup.Insert(_Conn, _GroupRows), _GroupRows.Count, EDataType.Group);

                List<MKeyword> _KeywordRows = new List<MKeyword>();
                foreach (JObject _Item in _Keywords)
                {
                    _KeywordRows.Add(ToKeyword(_Item));
                }
                Save(BKeyword.Insert(_Conn, _KeywordRows), _KeywordRows.Count, EDataType.Keyword);

                List<MIdea> _IdeaRows = new List<MIdea>();
                foreach (JObject _Item in _Ideas)
                {
                    _IdeaRows.Add(ToIdea(_Item));
                }
                Save(BIdea.Insert(_Conn, _IdeaRows), _IdeaRows.Count, EDataType.Idea);

                List<MSublink> _SublinkRows = new List<MSublink>();
                foreach (JObject _Item in _Sublinks)
                {
                    _SublinkRows.Add(ToSublink(_Item, EDeviceType.PC));
                }
                foreach (JObject _Item in _MobileSublinks)
                {
                    _SublinkRows.Add(ToSublink(_Item, EDeviceType.Mobile));
                }
                Save(BSublink.Insert(_Conn, _SublinkRows), _SublinkRows.Count, EDataType.Sublink);

                List<MPhone> _PhoneRows = new List<MPhone>();
                foreach (JObject _Item in _Phones)
                {
                    _PhoneRows.Add(ToPhone(_Item));
                }
                Save(BPhone.Insert(_Conn, _PhoneRows), _PhoneRows.Count, EDataType.Phone);
            });
        }

        /// <summary>
        /// 整户（或清除其他数据）清空各表，否则删除所选计划及其下级
        /// </summary>
        private void ClearLocal(DbConnection aConn)
        {
            List<SqlWhere> _PlanWheres = null;
            List<SqlWhere> _ChildWheres = null;
            if (!this.selectInfo.IsAllAccount && !this.selectInfo.ClearOther)
            {
                List<long> _PlanIDs = this.selectInfo.PlanIDs ?? new List<long>();
                _PlanWheres = new List<SqlWhere>() { DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, JW_Plan.ID, _PlanIDs) };
                _ChildWheres = new List<SqlWhere>() { DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, JW_Group.PlanID, _PlanIDs) };
            }
            Check(BPhone.Delete(aConn, _ChildWheres));
            Check(BSublink.Delete(aConn, _ChildWheres));
            Check(BIdea.Delete(aConn, _ChildWheres));
            Check(BKeyword.Delete(aConn, _ChildWheres));
            Check(BGroup.Delete(aConn, _ChildWheres));
            Check(BPlan.Delete(aConn, _PlanWheres));
        }

        private static void Check(int aResult)
        {
            if (aResult < 0)
            {
                throw new InvalidOperationException("删除本地数据失败");
            }
        }

        /// <summary>
        /// B 类写入返回 -1 为失败；成功则逐行回调
        /// </summary>
        private void Save(int aResult, int aCount, EDataType aDataType)
        {
            if (aResult < 0)
            {
                throw new InvalidOperationException("写入失败：" + aDataType);
            }
            for (int i = 0; i < aCount; i++)
            {
                if (this.task.IsCancel)
                {
                    throw new OperationCanceledException();
                }
                this.savedCount++;
                if (this.savedCallback != null)
                {
                    this.savedCallback(this.savedCount, this.totalCount, aDataType);
                }
            }
        }

        private static List<JObject> GetList(JObject aRoot, string aName)
        {
            List<JObject> _List = new List<JObject>();
            JArray _Array = aRoot[aName] as JArray;
            if (_Array != null)
            {
                foreach (JToken _Item in _Array)
                {
                    if (_Item is JObject)
                    {
                        _List.Add((JObject)_Item);
                    }
                }
            }
            return _List;
        }

        private static T ToEnum<T>(JObject aItem, string aName, T aDefault) where T : struct
        {
            T _Value;
            string _Text = (string)aItem[aName];
            return (!string.IsNullOrEmpty(_Text) && Enum.TryParse<T>(_Text, true, out _Value)) ? _Value : aDefault;
        }

        private static DateTime ToDate(JObject aItem, string aName)
        {
            DateTime _Value;
            return DateTime.TryParseExact((string)aItem[aName], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _Value) ? _Value : DateTime.MinValue;
        }

        private long NewUUID()
        {
            return GuidFactory.GetGuid(this.task.Key);
        }

        private MPlan ToPlan(JObject aItem)
        {
            MPlan _Row = new MPlan();
            _Row.UUID = NewUUID();
            _Row.ID = (long?)aItem["id"] ?? 0;
            _Row.Name = _Row.NameBak = (string)aItem["name"];
            _Row.Pause = _Row.PauseBak = ToEnum(aItem, "status", EPause.enable);
            _Row.Budget = _Row.BudgetBak = (double?)aItem["budget"] ?? 0;
            _Row.PriceRatio = _Row.PriceRatioBak = (double?)aItem["mobilePriceRate"] ?? 0;
            _Row.SearchIntention = _Row.SearchIntentionBak = ToEnum(aItem, "searchIntention", ESearchIntention.close);
            _Row.StartDate = _Row.StartDateBak = ToDate(aItem, "startDate");
            _Row.EndDate = _Row.EndDateBak = ToDate(aItem, "endDate");
            _Row.Regions = _Row.RegionsBak = (string)aItem["region"];
            _Row.DeviceType = _Row.DeviceTypeBak = (EPlanDeviceType)((int?)aItem["device"] ?? 0);
            JToken _Schedule = aItem["schedule"];
            _Row.Schedule = _Row.ScheduleBak = (_Schedule == null || _Schedule.Type == JTokenType.Null) ? null : _Schedule.ToString(Newtonsoft.Json.Formatting.None);
            _Row.Tag = _Row.TagBak = ETagType.Default;
            _Row.LastUpdateTime = DateTime.Now;
            this.planUUIDs[_Row.ID] = _Row.UUID;
            return _Row;
        }

        private MGroup ToGroup(JObject aItem)
        {
            MGroup _Row = new MGroup();
            _Row.UUID = NewUUID();
            _Row.ID = (long?)aItem["id"] ?? 0;
            _Row.PlanID = (long?)aItem["campaignId"] ?? 0;
            long _PlanUUID;
            this.planUUIDs.TryGetValue(_Row.PlanID, out _PlanUUID);
            _Row.PlanUUID = _PlanUUID;
            _Row.Name = _Row.NameBak = (string)aItem["name"];
            _Row.Pause = _Row.PauseBak = ToEnum(aItem, "status", EPause.enable);
            _Row.Price = _Row.PriceBak = (double?)aItem["price"] ?? 0;
            _Row.Tag = _Row.TagBak = ETagType.Default;
            _Row.LastUpdateTime = DateTime.Now;
            this.groups[_Row.ID] = _Row;
            return _Row;
        }

        /// <summary>
        /// 上级推广组的 UUID 与计划（ID、UUID）
        /// </summary>
        private void GetParent(JObject aItem, out long aGroupUUID, out long aGroupID, out long aPlanUUID, out long aPlanID)
        {
            aGroupID = (long?)aItem["groupId"] ?? 0;
            aPlanID = (long?)aItem["campaignId"] ?? 0;
            aGroupUUID = 0;
            aPlanUUID = 0;
            MGroup _Group;
            if (this.groups.TryGetValue(aGroupID, out _Group))
            {
                aGroupUUID = _Group.UUID;
                aPlanUUID = _Group.PlanUUID;
                aPlanID = _Group.PlanID;
            }
        }

        private MKeyword ToKeyword(JObject aItem)
        {
            MKeyword _Row = new MKeyword();
            long _GroupUUID, _GroupID, _PlanUUID, _PlanID;
            GetParent(aItem, out _GroupUUID, out _GroupID, out _PlanUUID, out _PlanID);
            _Row.UUID = NewUUID();
            _Row.ID = (long?)aItem["id"] ?? 0;
            _Row.GroupUUID = _GroupUUID;
            _Row.GroupID = _GroupID;
            _Row.PlanUUID = _PlanUUID;
            _Row.PlanID = _PlanID;
            _Row.Word = _Row.WordBak = (string)aItem["word"];
            _Row.WordLength = _Row.WordLengthBak = (_Row.Word ?? "").Length;
            _Row.Pause = _Row.PauseBak = ToEnum(aItem, "status", EPause.enable);
            _Row.MatchType = _Row.MatchTypeBak = ToEnum(aItem, "matchType", EMatchType.none);
            _Row.Price = _Row.PriceBak = (double?)aItem["price"] ?? 0;
            _Row.VisitUrl = _Row.VisitUrlBak = (string)aItem["url"];
            _Row.MobileVisitUrl = _Row.MobileVisitUrlBak = (string)aItem["mobileUrl"];
            _Row.Tag = _Row.TagBak = ETagType.Default;
            _Row.LastUpdateTime = DateTime.Now;
            return _Row;
        }

        private MIdea ToIdea(JObject aItem)
        {
            MIdea _Row = new MIdea();
            long _GroupUUID, _GroupID, _PlanUUID, _PlanID;
            GetParent(aItem, out _GroupUUID, out _GroupID, out _PlanUUID, out _PlanID);
            _Row.UUID = NewUUID();
            _Row.ID = (long?)aItem["id"] ?? 0;
            _Row.GroupUUID = _GroupUUID;
            _Row.GroupID = _GroupID;
            _Row.PlanUUID = _PlanUUID;
            _Row.PlanID = _PlanID;
            _Row.Title = _Row.TitleBak = (string)aItem["title"];
            _Row.Desc1 = _Row.Desc1Bak = (string)aItem["description1"];
            _Row.Desc2 = _Row.Desc2Bak = (string)aItem["description2"];
            _Row.VisitUrl = _Row.VisitUrlBak = (string)aItem["destinationUrl"];
            _Row.ShowUrl = _Row.ShowUrlBak = (string)aItem["displayUrl"];
            _Row.MobileVisitUrl = _Row.MobileVisitUrlBak = (string)aItem["mobileDestinationUrl"];
            _Row.MobileShowUrl = _Row.MobileShowUrlBak = (string)aItem["mobileDisplayUrl"];
            _Row.Pause = _Row.PauseBak = ToEnum(aItem, "status", EPause.enable);
            _Row.Tag = _Row.TagBak = ETagType.Default;
            _Row.LastUpdateTime = DateTime.Now;
            return _Row;
        }

        private MSublink ToSublink(JObject aItem, EDeviceType aDeviceType)
        {
            MSublink _Row = new MSublink();
            long _GroupUUID, _GroupID, _PlanUUID, _PlanID;
            GetParent(aItem, out _GroupUUID, out _GroupID, out _PlanUUID, out _PlanID);
            _Row.UUID = NewUUID();
            _Row.ID = (long?)aItem["id"] ?? 0;
            _Row.GroupUUID = _GroupUUID;
            _Row.GroupID = _GroupID;
            _Row.PlanUUID = _PlanUUID;
            _Row.PlanID = _PlanID;
            _Row.Desc = _Row.DescBak = (string)aItem["text"];
            _Row.DescUrl = _Row.DescUrlBak = (string)aItem["link"];
            _Row.DeviceType = _Row.DeviceTypeBak = aDeviceType;
            _Row.Pause = _Row.PauseBak = ToEnum(aItem, "status", EPause.enable);
            _Row.Tag = _Row.TagBak = ETagType.Default;
            _Row.LastUpdateTime = DateTime.Now;
            return _Row;
        }

        private MPhone ToPhone(JObject aItem)
        {
            MPhone _Row = new MPhone();
            long _GroupUUID, _GroupID, _PlanUUID, _PlanID;
            GetParent(aItem, out _GroupUUID, out _GroupID, out _PlanUUID, out _PlanID);
            _Row.UUID = NewUUID();
            _Row.ID = (long?)aItem["id"] ?? 0;
            _Row.GroupUUID = _GroupUUID;
            _Row.GroupID = _GroupID;
            _Row.PlanUUID = _PlanUUID;
            _Row.PlanID = _PlanID;
            _Row.Num = _Row.NumBak = (string)aItem["phone"];
            _Row.Pause = _Row.PauseBak = ToEnum(aItem, "status", EPause.enable);
            _Row.Tag = _Row.TagBak = ETagType.Default;
            _Row.LastUpdateTime = DateTime.Now;
            return _Row;
        }

        #endregion
    }
}
