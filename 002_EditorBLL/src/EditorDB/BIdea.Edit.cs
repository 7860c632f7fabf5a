using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Validate;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 创意的本地编辑（BIdea 各片段）所用的按 UUID 读写
    /// </summary>
    public static partial class BIdea
    {
        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MIdea aItem, params string[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aItem.UUID) };
            return Update(aConn, _Wheres, new List<MIdea> { aItem }, aColumns);
        }

        /// <summary>
        /// 创意的一份副本（各字段相同的新对象）
        /// </summary>
        private static MIdea CopyOf(MIdea aSource)
        {
            return ExtendAdRows.CopyOf(aSource);
        }

        /// <summary>
        /// 读出一批创意的全部列，逐行交给 aEdit；各批共用进度与结果（出错时结果为假）
        /// </summary>
        private static void EditUpdate(DbConnection aConn, List<long> aUuids, Action<MIdea> aEdit, ref int aTotalCount, ref int aCurrentCount, ref bool aResult, TaskCommand aComm)
        {
            try
            {
                if (!aResult || aComm.IsCancel)
                {
                    return;
                }
                List<SqlWhere> _Wheres = new List<SqlWhere> { ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUuids) };
                foreach (MIdea _Item in GetList(aConn, _Wheres, null, null))
                {
                    if (!aResult || aComm.IsCancel)
                    {
                        return;
                    }
                    aEdit(_Item);
                    MyTools.CountIncrement(ref aCurrentCount);
                    aComm.ReportValue(aCurrentCount, aTotalCount, null);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                aResult = false;
            }
        }
        /// <summary>
        /// 逐行修改的读写：所读的列与所用的连接
        /// </summary>
        private sealed class SqlPipeLine<T>
        {
            public SqlPipeLine(SqlColumn[] aColumns, DbConnection aConn)
            {
                this.Columns = aColumns;
                this.Conn = aConn;
            }

            public SqlColumn[] Columns { get; private set; }

            public DbConnection Conn { get; private set; }
        }

        /// <summary>
        /// 修改所记的校验信息：校验的列、编辑的列、校验所用的标题、校验错误与所在单元
        /// </summary>
        private sealed class ClassPrevious
        {
            public string ValidColumn;
            public string EditColumn;
            public string Title;
            public LocalStatusModel Error;
            public long AdGroupId;
        }

        /// <summary>
        /// 读出一行（所读的列），交给 aChange：返回 1 时写入所给的列；返回 aChange 的结果，出错为 -1
        /// </summary>
        private static int UpdateModel(SqlPipeLine<MIdea> aPipe, long aUuid, string[] aUpdateColumns, object aWheres, object aSorts, object aGroups, Func<MIdea, int> aChange)
        {
            try
            {
                MIdea _Item = GetByIndex(aPipe.Conn, aUuid, aPipe.Columns);
                if (_Item == null)
                {
                    return 0;
                }
                int _Result = aChange(_Item);
                if (_Result == 1)
                {
                    UpdateByColumns(aPipe.Conn, _Item, aUpdateColumns);
                }
                return _Result;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 写入新值与修改时间，标为修改（新增的仍为新增），重算重复值
        /// </summary>
        private static void OnChanging(SqlPipeLine<MIdea> aPipe, MIdea aItem, string aData, Action<MIdea, string> aSet, Action<MIdea> aStamp)
        {
            aSet(aItem, aData);
            aStamp(aItem);
            aItem.Tag = BGroup.EditedTag(aItem.Tag);
            UpdateRepeat(aItem);
        }

        /// <summary>
        /// 行的本地校验状态中，所编辑的列换为这次的校验错误（没有错误时去掉）
        /// </summary>
        private static void InsertTempAddItem(MIdea aItem, LocalStatusModel aError, ClassPrevious aPrevious)
        {
            List<LocalStatusModel> _List = JsonHelper.Deserialize<List<LocalStatusModel>>(aItem.LocalStatus) ?? new List<LocalStatusModel>();
            _List.RemoveAll(aStatus => aStatus.ColumnName == aPrevious.EditColumn || aStatus.ColumnName == aPrevious.ValidColumn);
            LocalStatusModel _Error = aError ?? aPrevious.Error;
            if (_Error != null)
            {
                _List.Add(_Error);
            }
            aItem.LocalStatus = _List.Count == 0 ? "" : JsonHelper.SerializeObject(_List);
        }

        /// <summary>
        /// 改描述1前的检查：校验新描述1，记下行的标题
        /// </summary>
        private static ClassPrevious CheckUpdateDesc1(DbConnection aConn, long aGroupUuid, string aTitle, string aDesc1, DateTime aUpdateTime)
        {
            ValidResult _Valid = IdeaDesc1Validate.Validate(aDesc1);
            return new ClassPrevious
            {
                ValidColumn = JW_Idea.Desc1,
                Title = aTitle,
                Error = _Valid.IsError ? new LocalStatusModel { ColumnName = JW_Idea.Desc1, ErrorCode = _Valid.ErrorCode, ErrorInfo = _Valid.Message } : null
            };
        }

        /// <summary>
        /// 标题长度在 100 字节（50 个汉字）以内
        /// </summary>
        private static bool CheckLengthValid(string aText)
        {
            return Encoding.Default.GetByteCount(aText ?? "") <= 100;
        }

        /// <summary>
        /// 单元下未删除的创意（均衡校验所查）
        /// </summary>
        private static List<MIdea> GetConflictValidList(DbConnection aConn, long aGroupUuid)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere>
            {
                ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, aGroupUuid),
                new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.UnEqual, ColumnName = JW_Idea.Tag, Value = (int)ETagType.Delete }
            };
            return (GetList(aConn, _Wheres, null, null) ?? new List<MIdea>()).Select(aItem => { aItem.Title = aItem.Title ?? ""; aItem.Desc1 = aItem.Desc1 ?? ""; aItem.Desc2 = aItem.Desc2 ?? ""; aItem.VisitUrl = aItem.VisitUrl ?? ""; return aItem; }).ToList();
        }

        /// <summary>
        /// 均衡校验的结果写入单元的冲突状态
        /// </summary>
        private static void InsertErrorStatus(DbConnection aConn, long aGroupUuid, EValidError aError, EValidParent aParent)
        {
            BGroup.Update(aConn, new List<long> { aGroupUuid }, (int)aError, JW_Group.ConflictsStatus);
        }

        /// <summary>
        /// 半角花括号（通配符的开头）
        /// </summary>
        private static class BConst
        {
            public const string SymbolHalfCurly = "{";
        }

        /// <summary>
        /// 标题与两行描述中通配符的个数
        /// </summary>
        private static int GetShowURLBurstCount(string aVisitUrl, string aTitle, string aDesc1, string aDesc2)
        {
            return ((aTitle ?? "") + (aDesc1 ?? "") + (aDesc2 ?? "")).Count(aChar => aChar == '{');
        }

        /// <summary>
        /// 访问链接中通配符的个数
        /// </summary>
        private static int GetVisitURLBurstCount(string aVisitUrl, string aTitle, string aDesc1, string aDesc2)
        {
            return (aVisitUrl ?? "").Count(aChar => aChar == '{');
        }
        /// <summary>
        /// 按条件批量编辑的分批执行：账户的全部创意按 EditorConfig.TaskCount 分批并行交给 aWork，完成后以总数调用 aFinish
        /// </summary>
        private static class ParallelService
        {
            public static void ForeachTask(DbConnection aConn, TaskCommand aComm, Action<List<long>> aWork, Action<int> aFinish, out int aCurrentCount, out int aTotalCount)
            {
                List<long> _Uuids = (GetList(aConn, new List<SqlWhere>(), null, null, IdeaColumn(JW_Idea.UUID)) ?? new List<MIdea>()).Select(aItem => aItem.UUID).ToList();
                aCurrentCount = 0;
                aTotalCount = _Uuids.Count;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(_Uuids, EditorConfig.TaskCount), aWork);
                aFinish(_Uuids.Count);
            }
        }
        /// <summary>
        /// 按条件批量编辑：在后台按查询条件取出创意的UUID（最多 aQueryCount 行，0 为不限），按 EditorConfig.TaskCount 分批交给 aAction；没有条件时不查询，返回 null
        /// </summary>
        private static Task GetTaskUUIDsAsync(DBKey aKey, TaskCommand aComm, List<SqlWhere> aWheres, Action<List<long>> aAction, int aQueryCount)
        {
            if (aWheres == null)
            {
                return null;
            }
            return Task.Run(() =>
            {
                List<long> _Uuids = (GetList(new DBHelper(aKey).Conn, aWheres, null, null, IdeaColumn(JW_Idea.UUID)) ?? new List<MIdea>()).Select(aItem => aItem.UUID).ToList();
                if (aQueryCount > 0 && _Uuids.Count > aQueryCount)
                {
                    _Uuids = _Uuids.Take(aQueryCount).ToList();
                }
                foreach (List<long> _Batch in TaskSplitHelper<long>.SplitCollectionsByPer(_Uuids, EditorConfig.TaskCount))
                {
                    if (aComm.IsCancel)
                    {
                        return;
                    }
                    aAction(_Batch);
                }
            });
        }

        /// <summary>
        /// 批量复制、移动、编辑后所涉单元的树状态
        /// </summary>
        private static void SetGridParentBak(DBKey aKey, System.Collections.Concurrent.ConcurrentDictionary<long, long> aParents)
        {
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            foreach (long _Parent in aParents.Keys)
            {
                _TreeStatus.Add(EDataType.Idea, _Parent);
            }
            _TreeStatus.Commit();
        }

        /// <summary>
        /// 按模板写追踪链接（BIdea.TrackUrlByRow 的各批）共用的数据：命令、数据库键、模板、连接、树状态、结果与按模板列筛本地状态
        /// </summary>
        private sealed class TemplateFilterContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public MConditionTemplate aTemplate;
            public DBHelper _DBHelper;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> RemovePredicate;
            public Predicate<LocalStatusModel> AddPredicate;

            /// <summary>
            /// 本地状态项是否为模板所改的列（有新错误时先去掉）
            /// </summary>
            internal bool MatchesTemplateColumn(LocalStatusModel aStatus)
            {
                return this.aTemplate.URLModel.Coloums.Contains(aStatus.ColumnName);
            }

            /// <summary>
            /// 本地状态项是否为模板所改的列（没有新错误时去掉）
            /// </summary>
            internal bool MatchesTemplateColumnAlt(LocalStatusModel aStatus)
            {
                return this.MatchesTemplateColumn(aStatus);
            }
        }
    }
}
