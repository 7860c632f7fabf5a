using Editor.Application.Manager;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System.Collections.Generic;

namespace Editor.Application.Search
{
    /// <summary>
    /// 新增搜索模板（自定义模板）的窗口；编辑器中没有打开它的入口，各表格只持有字段
    /// </summary>
    public class TemplateSearchAdd : Pro.ExControls.Windows.PopupWindow
    {
    }

    /// <summary>
    /// 快速搜索（模板搜索）：把所选模板变成该类型的模板条件，并刷新表格
    /// </summary>
    public static class AdvancedSearchTool
    {
        /// <summary>
        /// 应用所选模板（值为 ETemplateSearch）；“全部数据”与不能表示为条件的模板关闭模板搜索
        /// </summary>
        public static void SetAdvancedSearch(DBKey aKey, TemplateSearchAdd aAdd, CommonControlItem aItem, EDataType aType)
        {
            List<SqlWhere> _Wheres = aItem != null && aItem.Value is ETemplateSearch ? GetTemplateWheres((ETemplateSearch)aItem.Value) : null;
            if (_Wheres == null)
            {
                FilterManager.CloseTemplateSearch(aType);
            }
            else
            {
                FilterManager.SetTemplateSearch(aType, _Wheres);
            }
            if (aKey != null)
            {
                MainManager.ToDisplayCenter(aKey);
            }
        }

        /// <summary>
        /// 模板的条件（各表同名的列，不带表名，对表格的主表）：未发布为有修改标记，含子级为另有子级修改，错误为本地校验、冲突或重复
        /// </summary>
        public static List<SqlWhere> GetTemplateWheres(ETemplateSearch aTemplate)
        {
            switch (aTemplate)
            {
                case ETemplateSearch.UnUpload:
                    return new List<SqlWhere>() { Where(ESqlConnectionSign.And, JW_Plan.Tag, ESqlSearchSign.UnEqual, ETagType.Default) };
                case ETemplateSearch.UnUploadWithChild:
                    return new List<SqlWhere>()
                    {
                        Where(ESqlConnectionSign.And, JW_Plan.Tag, ESqlSearchSign.UnEqual, ETagType.Default),
                        Where(ESqlConnectionSign.OR, JW_Plan.ChildStatus, ESqlSearchSign.UnEqual, EChildStatus.Default),
                    };
                case ETemplateSearch.Error:
                    return new List<SqlWhere>()
                    {
                        Where(ESqlConnectionSign.And, JW_Plan.LocalStatus, ESqlSearchSign.UnEqual, ""),
                        Where(ESqlConnectionSign.OR, JW_Plan.ConflictsStatus, ESqlSearchSign.UnEqual, EConflictsStatus.Default),
                        Where(ESqlConnectionSign.OR, JW_Plan.RepeatStatus, ESqlSearchSign.UnEqual, ERepeatStatus.Normal),
                    };
                default:
                    return null;
            }
        }

        private static SqlWhere Where(ESqlConnectionSign aConnection, string aColumn, ESqlSearchSign aSign, object aValue)
        {
            return new SqlWhere() { ConnectionSign = aConnection, ColumnName = aColumn, SearchSign = aSign, Value = aValue };
        }
    }
}
