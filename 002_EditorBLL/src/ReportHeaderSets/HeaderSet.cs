/*
 * Pairs one selection item with a list of report headers through getter and setter methods.
 * ClearHeaders empties the stored list in place and does nothing when no list has been set.
 */
using Selection;
using System.Collections.Generic;
using Editor.Domain.SQL.Model;

namespace ReportHeaderSets
{
    class HeaderSet
    {
        #region
        private SelectionItem selection;
        private List<ReportHeaders.ReportHeader> headers;

        /// <summary>
        /// 选择项
        /// </summary>
        internal SelectionItem GetSelection()
        {
            return selection;
        }

        internal void SetSelection(SelectionItem value)
        {
            selection = value;
        }

        /// <summary>
        /// 标题列表
        /// </summary>
        internal List<ReportHeaders.ReportHeader> GetHeaders()
        {
            return headers;
        }

        internal void SetHeaders(List<ReportHeaders.ReportHeader> value)
        {
            headers = value;
        }
        #endregion

        /// <summary>
        /// 清空标题
        /// </summary>
        internal void ClearHeaders()
        {
            // SetHeaders stores the caller's list reference without copying it, so clearing here
            // also empties that list for every other holder.
            if (GetHeaders() != null)
            {
                GetHeaders().Clear();
            }
        }
    }
}
