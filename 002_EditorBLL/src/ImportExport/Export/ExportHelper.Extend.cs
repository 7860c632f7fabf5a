using System;
using System.Reflection;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Pro.Common;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出帮助类：电话、子链与凤舞各类的文本。列键即模型的列名（与表的列名相同），
    /// 暂停、在线状态按其文本，其他枚举按其附带文本，小数两位；统计列 Total* 同关键词、创意
    /// </summary>
    public partial class ExportHelper
    {
        /// <summary>
        /// 剪贴板文本的列分隔符
        /// </summary>
        public const string _tabSplit = "\t";

        public string Phone_GetText(DBKey aKey, MPhone aData, string aColumn) { return ModelText(aData, aColumn); }

        public string Sublink_GetText(DBKey aKey, MSublink aData, string aColumn) { return ModelText(aData, aColumn); }

        public string Windows_GetText(DBKey aKey, MWindows aData, string aColumn) { return ModelText(aData, aColumn); }

        public string Guides_GetText(DBKey aKey, MGuides aData, string aColumn) { return ModelText(aData, aColumn); }

        public string Links_GetText(DBKey aKey, MLinks aData, string aColumn) { return ModelText(aData, aColumn); }

        public string Lists_GetText(DBKey aKey, MLists aData, string aColumn) { return ModelText(aData, aColumn); }

        public string PCShortSublinks_GetText(DBKey aKey, MPCShortSublinks aData, string aColumn) { return ModelText(aData, aColumn); }

        public string MobileShortSublinks_GetText(DBKey aKey, MMobileShortSublinks aData, string aColumn) { return ModelText(aData, aColumn); }

        public string ShortGuides_GetText(DBKey aKey, MShortGuides aData, string aColumn) { return ModelText(aData, aColumn); }

        #region 按列名取模型的文本
        /// <summary>
        /// 按列名取模型属性的文本；没有该属性时按统计列（模型的 RCost/RClick/RImpression/RCpc/RCtr），都不是时为空文本；出错时 null
        /// </summary>
        private string ModelText(object aData, string aColumn)
        {
            try
            {
                if (aData == null || string.IsNullOrEmpty(aColumn)) return "";
                PropertyInfo _Property = aData.GetType().GetProperty(aColumn);
                if (_Property == null)
                {
                    return ReportToText(aColumn, MyConvert.ToDouble(PropertyValue(aData, "RCost")), (long)MyConvert.ToDouble(PropertyValue(aData, "RClick")),
                        (long)MyConvert.ToDouble(PropertyValue(aData, "RImpression")), MyConvert.ToDouble(PropertyValue(aData, "RCpc")), MyConvert.ToDouble(PropertyValue(aData, "RCtr")));
                }
                object _Value = _Property.GetValue(aData);
                if (_Value == null) return "";
                if (_Value is EPause) return GetPause((EPause)_Value);
                if (_Value is EOnlineStatus) return GetOnlineStatus((EOnlineStatus)_Value);
                if (_Value is Enum) return ((Enum)_Value).GetAttachBinderData();
                if (_Value is double) return ((double)_Value).ToString("f2");
                if (_Value is DateTime) return DateToString((DateTime)_Value);
                return _Value.ToString();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        private static object PropertyValue(object aData, string aName)
        {
            PropertyInfo _Property = aData.GetType().GetProperty(aName);
            return _Property == null ? null : _Property.GetValue(aData);
        }
        #endregion
    }
}
