using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.Setting;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Editor.Application.Command
{
    /// <summary>
    /// 删除命令
    /// </summary>
    public static class DeleteCommand
    {
        /// <summary>
        /// 删除重复关键词：在后台按表格当前的条件与报表范围交给 BKeyword.DelKeywordByFilter，完成后各页重新显示
        /// </summary>
        public static void RepeatKeyword(DBKey aKey, GridReportFilter aReportFilter, List<SqlWhere> aWheres, EDelRepeatKeywordType aType, DelRepeatKeywordSetting aSetting)
        {
            if (aKey == null)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    List<SqlWhere> _Range;
                    BKeyword.DelKeywordByFilter(new TaskCommand() { Key = aKey }, aKey, aReportFilter, aWheres, aType, aSetting, out _Range);
                    MainManager.ToDisplayCenter(aKey);
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
            });
        }
    }
}
