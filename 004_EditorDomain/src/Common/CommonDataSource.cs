using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 追踪URL的应用对象：显示文本与要修改的列
    /// </summary>
    public class URLTrackItem
    {
        public string Text { get; set; }

        public List<string> Coloums { get; set; }
    }

    /// <summary>
    /// 界面公用的数据源
    /// </summary>
    public static class CommonDataSource
    {
        #region 追踪URL

        /// <summary>
        /// 关键词追踪参数类型
        /// </summary>
        public static ObservableCollection<CommonControlItem> TrackURLKeyWordSource = SpellTypeSource((EDataType.Plan, "@ParentName"), (EDataType.Group, "@GroupName"), (EDataType.Keyword, "@DictionaryName"));

        /// <summary>
        /// 创意追踪参数类型
        /// </summary>
        public static ObservableCollection<CommonControlItem> TrackURLIdeaSource = SpellTypeSource((EDataType.Plan, "@ParentName"), (EDataType.Group, "@GroupName"));

        public static ObservableCollection<URLTrackItem> KeywordURLTrackSource = new ObservableCollection<URLTrackItem>()
        {
            new URLTrackItem() { Text = ResourceCommon.STR_ModfColumn_VisitUrl, Coloums = new List<string>() { JW_Keyword.VisitUrl } },
            new URLTrackItem() { Text = ResourceCommon.STR_ModfColumn_MobileVisitUrl, Coloums = new List<string>() { JW_Keyword.MobileVisitUrl } }
        };

        public static ObservableCollection<URLTrackItem> IdeaURLTrackSource = new ObservableCollection<URLTrackItem>()
        {
            new URLTrackItem() { Text = ResourceCommon.STR_ModfColumn_VisitUrl, Coloums = new List<string>() { JW_Idea.VisitUrl } },
            new URLTrackItem() { Text = ResourceCommon.STR_ModfColumn_ShowUrl, Coloums = new List<string>() { JW_Idea.ShowUrl } },
            new URLTrackItem() { Text = ResourceCommon.STR_ModfColumn_MobileVisitUrl, Coloums = new List<string>() { JW_Idea.MobileVisitUrl } },
            new URLTrackItem() { Text = ResourceCommon.STR_ModfColumn_MobileShowUrl, Coloums = new List<string>() { JW_Idea.MobileShowUrl } }
        };

        public static ObservableCollection<URLTrackItem> SublinkURLTrackSource = TableURLSource(EDataType.Sublink, typeof(JW_Sublink));

        public static ObservableCollection<URLTrackItem> WindowsURLTrackSource = TableURLSource(EDataType.Windows, typeof(JW_Windows));

        public static ObservableCollection<URLTrackItem> GuidesURLTrackSource = TableURLSource(EDataType.Guides, typeof(JW_Guides));

        public static ObservableCollection<URLTrackItem> ListsURLTrackSource = TableURLSource(EDataType.Lists, typeof(JW_Lists));

        public static ObservableCollection<URLTrackItem> LinksURLTrackSource = TableURLSource(EDataType.Links, typeof(JW_Links));

        public static ObservableCollection<URLTrackItem> PCShortSublinksURLTrackSource = TableURLSource(EDataType.PCShortSublinks, typeof(JW_PCShortSublinks));

        public static ObservableCollection<URLTrackItem> MobileShortSublinksURLTrackSource = TableURLSource(EDataType.MobileShortSublinks, typeof(JW_MobileShortSublinks));

        public static ObservableCollection<URLTrackItem> ShortGuidesURLTrackSource = TableURLSource(EDataType.ShortGuides, typeof(JW_ShortGuides));

        /// <summary>
        /// 可选的参数类型（系统参数由勾选框设置，不在其中）；全拼、首字母、原值按所给的名称（对象与取值的列）各一项
        /// </summary>
        private static ObservableCollection<CommonControlItem> SpellTypeSource(params (EDataType, string)[] aNames)
        {
            ObservableCollection<CommonControlItem> _source = new ObservableCollection<CommonControlItem>();
            foreach (ETrackSpellType _type in Enum.GetValues(typeof(ETrackSpellType)))
            {
                if (_type == ETrackSpellType.None || _type == ETrackSpellType.System)
                {
                    continue;
                }
                if (_type == ETrackSpellType.FullSpell || _type == ETrackSpellType.InitialLetters || _type == ETrackSpellType.OriginalValue)
                {
                    foreach ((EDataType _of, string _column) in aNames)
                    {
                        _source.Add(new CommonControlItem() { Text = _of.GetAttachBinderData() + ResourceCommon.STR_ModfColumn_Name + "（" + _type.GetAttachBinderData() + "）", Value = new MConditionType() { SpellType = _type, ColumnName = _column } });
                    }
                    continue;
                }
                _source.Add(new CommonControlItem() { Text = _type.GetAttachBinderData(), Value = new MConditionType() { SpellType = _type } });
            }
            return _source;
        }

        /// <summary>
        /// 一项：该表的全部 URL 列（不含备份列）
        /// </summary>
        private static ObservableCollection<URLTrackItem> TableURLSource(EDataType aType, Type aTable)
        {
            List<string> _columns = aTable.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral && f.Name.Contains("Url") && !f.Name.EndsWith("Bak"))
                .Select(f => (string)f.GetRawConstantValue()).ToList();
            return new ObservableCollection<URLTrackItem>() { new URLTrackItem() { Text = aType.GetAttachBinderData(), Coloums = _columns } };
        }

        #endregion

        #region 表头筛选

        /// <summary>
        /// 表头筛选可选的比较方式
        /// </summary>
        public static List<ESqlSearchSign> HeaderSearchSign = new List<ESqlSearchSign>()
        {
            ESqlSearchSign.Like, ESqlSearchSign.Equal, ESqlSearchSign.Greater, ESqlSearchSign.Lesser, ESqlSearchSign.BetweenAnd
        };

        /// <summary>
        /// 操作日志的功能
        /// </summary>
        public static ObservableCollection<CommonControlItem> OperationFunction = EnumSource<EFunctionType>();

        #endregion

        #region 计划表格

        /// <summary>
        /// 计划表格可筛选的列（表头文字即 CenterPlan 的列头）；CenterPlanHelper 按位置取各列的筛选方式：
        /// 0 文字、1 投放状态、2 暂停、3-4 整数、5 日期、6-12 数值、13 文字、14 编辑标签；12 的数值列表格不显示（表头为空，不打开筛选）
        /// </summary>
        public static List<GridColumnItem> PlanMainColumn = new List<GridColumnItem>()
        {
            new GridColumnItem("计划名称", JW_Plan.Name, JW_Plan.TableName),
            new GridColumnItem("投放", JW_Plan.OnlineStatus, JW_Plan.TableName),
            new GridColumnItem("暂停", JW_Plan.Pause, JW_Plan.TableName),
            new GridColumnItem("计划ID", JW_Plan.ID, JW_Plan.TableName),
            new GridColumnItem("出价比例", JW_Plan.PriceRatio, JW_Plan.TableName),
            new GridColumnItem("开始时间", JW_Plan.StartDate, JW_Plan.TableName),
            new GridColumnItem("预算", JW_Plan.Budget, JW_Plan.TableName),
            new GridColumnItem("点击率", "RCtr", ""),
            new GridColumnItem("消费", "RCost", ""),
            new GridColumnItem("点击均价", "RCpc", ""),
            new GridColumnItem("展现", "RImpression", ""),
            new GridColumnItem("点击", "RClick", ""),
            new GridColumnItem(string.Empty, JW_Plan.NegativeCount, JW_Plan.TableName),
            new GridColumnItem("地域", JW_Plan.Regions, JW_Plan.TableName),
            new GridColumnItem("标签", JW_Plan.Tag, JW_Plan.TableName),
        };

        #endregion

        #region 快捷键（HotkeyManager 的键，Setting\Hotkey.json 中按这些名字设置）

        public const string PlanDefault_Copy = "PlanDefault_Copy";

        public const string PlanDefault_Paste = "PlanDefault_Paste";

        public const string PlanDefault_Upload = "PlanDefault_Upload";

        public const string PlanDefault_Delete = "PlanDefault_Delete";

        public const string PlanDefault_Restore = "PlanDefault_Restore";

        public const string PlanDefault_LowLevel = "PlanDefault_LowLevel";

        public const string PlanDefault_AllSelect = "PlanDefault_AllSelect";

        #endregion

        #region 表头筛选的选项

        public static ObservableCollection<CommonControlItem> PauseSource = EnumSource(EPause.enable, EPause.pause);

        public static ObservableCollection<CommonControlItem> TagSource = EnumSource<ETagType>();

        public static ObservableCollection<CommonControlItem> DeviceTypeSource = EnumSource(EDeviceType.PC, EDeviceType.Mobile);

        public static ObservableCollection<CommonControlItem> MatchTypeSource = EnumSource(EMatchType.exact, EMatchType.phrase, EMatchType.broad, EMatchType.phrase_intelligence);

        public static ObservableCollection<CommonControlItem> IdeaIsMedicalStatus = EnumSource<EIsMedical>();

        public static ObservableCollection<CommonControlItem> PlanOnlineStatus = OnlineStatusSource(200, 299);

        public static ObservableCollection<CommonControlItem> GroupOnlineStatus = OnlineStatusSource(300, 399);

        public static ObservableCollection<CommonControlItem> KeywordOnlineStatus = OnlineStatusSource(400, 449);

        public static ObservableCollection<CommonControlItem> KeywordMobileOnlineStatus = OnlineStatusSource(450, 499);

        /// <summary>
        /// 关键词计算机、移动排名的位置（排名文字的开头，如“左3”的“左”；计算机未上榜为“无”）
        /// </summary>
        public static ObservableCollection<CommonControlItem> PCRankSource = RankSource(EPostionType.Left, EPostionType.Right, EPostionType.None);

        public static ObservableCollection<CommonControlItem> MoRankSource = RankSource(EPostionType.Left, EPostionType.Right);

        private static ObservableCollection<CommonControlItem> RankSource(params EPostionType[] aTypes)
        {
            return new ObservableCollection<CommonControlItem>(aTypes.Select(t => new CommonControlItem() { Text = t.GetAttachBinderData(), Value = t.GetAttachBinderData() }));
        }

        public static ObservableCollection<CommonControlItem> IdeaOnlineStatus = OnlineStatusSource(500, 549);

        public static ObservableCollection<CommonControlItem> IdeaMobileOnlineStatus = OnlineStatusSource(550, 599);

        public static ObservableCollection<CommonControlItem> SublinkOnlineStatus = OnlineStatusSource(600, 699);

        public static ObservableCollection<CommonControlItem> PhoneOnlineStatus = OnlineStatusSource(700, 799);

        public static ObservableCollection<CommonControlItem> FengWuOnlineStatus = OnlineStatusSource(800, 899);

        /// <summary>
        /// 枚举成员（不给成员为全部成员）：显示文本为其 AttachBinderData，值为成员本身
        /// </summary>
        private static ObservableCollection<CommonControlItem> EnumSource<T>(params T[] aValues) where T : struct, Enum
        {
            aValues = aValues.Length == 0 ? Enum.GetValues(typeof(T)).Cast<T>().ToArray() : aValues;
            return new ObservableCollection<CommonControlItem>(aValues.Select(aValue => new CommonControlItem() { Text = aValue.GetAttachBinderData(), Value = aValue }));
        }

        /// <summary>
        /// 一类对象的投放状态（EOnlineStatus 中该类的编号段）
        /// </summary>
        private static ObservableCollection<CommonControlItem> OnlineStatusSource(int aFrom, int aTo)
        {
            return EnumSource(Enum.GetValues(typeof(EOnlineStatus)).Cast<EOnlineStatus>().Where(aValue => (int)aValue >= aFrom && (int)aValue <= aTo).ToArray());
        }

        #endregion

        #region 筛选下拉

        public static ObservableCollection<CommonControlItem> PlanSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> GroupSearchSource = SearchSource(ETemplateSearch.EffectiveKeywordEmpty, ETemplateSearch.KeywordEmpty, ETemplateSearch.EffectiveIdeaEmpty, ETemplateSearch.IdeaEmpty);

        public static ObservableCollection<CommonControlItem> KeywordSearchSource = SearchSource(ETemplateSearch.KeywordRepeatAccount, ETemplateSearch.KeywordRepeatPlan, ETemplateSearch.KeywordRepeatGroup);

        public static ObservableCollection<CommonControlItem> IdeaSearchSource = SearchSource(ETemplateSearch.NoWildcards);

        public static ObservableCollection<CommonControlItem> SublinkSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> PhoneSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> WindowsSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> GuidesSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> ListsSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> LinksSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> PCShortSublinksSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> MobileShortSublinksSearchSource = SearchSource();

        public static ObservableCollection<CommonControlItem> ShortGuidesSearchSource = SearchSource();

        /// <summary>
        /// 各类型共有的预设筛选（全部、未发布、含子级未发布、有错误）加上该类型自己的；自定义模板由 AdvancedFilterFactory 追加
        /// </summary>
        private static ObservableCollection<CommonControlItem> SearchSource(params ETemplateSearch[] aOwn)
        {
            return EnumSource(new[] { ETemplateSearch.All, ETemplateSearch.UnUpload, ETemplateSearch.UnUploadWithChild, ETemplateSearch.Error }.Concat(aOwn).ToArray());
        }

        #endregion
    }
}
