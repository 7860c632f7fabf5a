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
        public static ObservableCollection<CommonControlItem> TrackURLKeyWordSource = SpellTypeSource();

        /// <summary>
        /// 创意追踪参数类型
        /// </summary>
        public static ObservableCollection<CommonControlItem> TrackURLIdeaSource = SpellTypeSource();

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
        /// 可选的参数类型（系统参数由勾选框设置，不在其中）
        /// </summary>
        private static ObservableCollection<CommonControlItem> SpellTypeSource()
        {
            ObservableCollection<CommonControlItem> _source = new ObservableCollection<CommonControlItem>();
            foreach (ETrackSpellType _type in Enum.GetValues(typeof(ETrackSpellType)))
            {
                if (_type == ETrackSpellType.None || _type == ETrackSpellType.System)
                {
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

        /// <summary>
        /// 枚举的全部成员：显示文本为其 AttachBinderData，值为成员本身
        /// </summary>
        private static ObservableCollection<CommonControlItem> EnumSource<T>() where T : struct, Enum
        {
            return new ObservableCollection<CommonControlItem>(Enum.GetValues(typeof(T)).Cast<T>()
                .Select(aValue => new CommonControlItem() { Text = aValue.GetAttachBinderData(), Value = aValue }));
        }

        #endregion
    }
}
