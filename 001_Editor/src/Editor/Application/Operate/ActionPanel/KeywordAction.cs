using Editor.BLL.CheckRank;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 关键词页的操作栏
    /// </summary>
    public class KeywordAction : ObjectAction
    {
    }

    /// <summary>
    /// 关键词操作栏的处理
    /// </summary>
    public class KeywordActionHelper : ObjectActionHelper
    {
        private readonly KeywordAction mKeywordControl;

        public KeywordActionHelper(KeywordAction aControl)
            : base(aControl, new KeywordActionWork())
        {
            this.mKeywordControl = aControl;
        }

        /// <summary>
        /// 删除重复关键词的范围（账户、计划、组）：操作栏没有范围的选择，为 null 时用删除重复的设置中的
        /// </summary>
        public EDataType? ReturnEDataType()
        {
            return null;
        }

        /// <summary>
        /// 查看选中关键词的排名（后台）
        /// </summary>
        public void SearchRank()
        {
            this.RunOnSelected(KeywordActionWork.SearchRank);
        }

        /// <summary>
        /// 查看选中关键词的价格（后台）
        /// </summary>
        public void ToQueryPrice()
        {
            this.RunOnSelected(KeywordActionWork.QueryPrice);
        }

        private void RunOnSelected(Func<TaskCommand, List<long>, bool> aWork)
        {
            DBKey _Key = this.GetKey == null ? null : this.GetKey();
            List<long> _Selected = this.GetSelectedUuid == null ? null : this.GetSelectedUuid();
            if (_Key != null && _Selected != null && _Selected.Count > 0)
            {
                RunAndRedisplay(this.mKeywordControl, _Key, _Selected, aWork);
            }
        }
    }

    /// <summary>
    /// 关键词的操作（非界面）：BKeyword Paste、Add、Delete、Restore（Add 收词表；BKeyword.AddRestoreReAdd 的 DeleteReAdd 在 #if KEYWORD_REDO_LOG 之后，不在构建中：删除后重新添加不做）
    /// </summary>
    public class KeywordActionWork : GroupChildActionWork<MKeyword>
    {
        public KeywordActionWork()
            : base(EDataType.Keyword, JW_Keyword.TableName, JW_Keyword.GroupUUID, (aKey, aSelected, aColumn) => (BKeyword.GetList(aKey, aSelected, aColumn) ?? new List<MKeyword>()).Select(aRow => aRow.GroupUUID),
                  BKeyword.Paste, BKeyword.SetAddDefault, (aComm, aKey, aGroups, aRow) => BKeyword.Add(aComm, aKey, aGroups, new List<string>() { aRow.Word }, aRow), BKeyword.Delete, (aComm, aKey, aSelected) => false, BKeyword.Restore)
        {
            this.TrackURL = BKeyword.TrackURLByRow;
        }

        /// <summary>
        /// 查排名：选中行的平台 ID 与关键词交给 QueryActuality.QueryPriceRank，结果由 BKeyword.CheckRank 写入各行
        /// </summary>
        public static bool SearchRank(TaskCommand aComm, List<long> aSelected)
        {
            List<MKeyword> _Keywords = BKeyword.GetList(aComm.Key, aSelected, BKeyword.KeywordColumns(JW_Keyword.ID, JW_Keyword.Word)) ?? new List<MKeyword>();
            QueryActuality.ClearDictionary();
            return QueryActuality.QueryPriceRank(aComm, aComm.Key, _Keywords.Select(aRow => new MKeywordRank() { KeywordId = aRow.ID, Keyword = aRow.Word }).ToList(), EQueryType.QueryRank)
                && new BKeyword().CheckRank(aComm, EQueryType.QueryRank, _Keywords.Select(aRow => aRow.ID).ToList(), QueryActuality.IDResultRankDit, DateTime.Now);
        }

        /// <summary>
        /// 查价格：选中行的平台 ID 交给 QueryActuality.QuerPrice，结果由 BKeyword.CheckRank 写入各行
        /// </summary>
        public static bool QueryPrice(TaskCommand aComm, List<long> aSelected)
        {
            List<long> _IDs = QueryActuality.GetIDByUUID(aComm.Key, aSelected) ?? new List<long>();
            QueryActuality.ClearDictionary();
            return QueryActuality.QuerPrice(aComm, aComm.Key, _IDs)
                && new BKeyword().CheckRank(aComm, EQueryType.QueryPrice, _IDs, QueryActuality.IDResultPriceDit, DateTime.Now);
        }
    }
}
