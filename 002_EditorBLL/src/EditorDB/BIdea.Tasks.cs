using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 创意的本地编辑（BIdea.AddRestoreDelete）各批任务共用的数据与按列修改
    /// </summary>
    public static partial class BIdea
    {
        /// <summary>
        /// 一次编辑的共用数据：命令、数据库键、所改的值与事务、列表索引、树状态代理
        /// </summary>
        private class EditContext<T>
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public T aData;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class EditPauseContext : EditContext<EPause> { }
        private sealed class EditUrlContext : EditContext<string> { }
        private sealed class ShowUrlCommand : EditContext<string> { }
        private sealed class MedicalCommand : EditContext<EIsMedical> { }
        private sealed class AddContext : EditContext<MIdea> { }
        private sealed class GroupSourceCommand : EditContext<object> { }

        /// <summary>
        /// 按列修改的一批：读出所选的行，改所给的列（新增的行仍为新增，其它为修改），写回，
        /// 未改动的行标签还原为无修改，并记下单元的编辑状态；各批共用计数与结果
        /// </summary>
        private abstract class ColumnEditBatch
        {
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskTotalCount;
            public int _TaskCurrentCount;
            public bool _TaskResult;

            protected void Run<T>(EditContext<T> aContext, List<long> aUuids, Action<MIdea> aSet)
            {
                try
                {
                    if (!_TaskResult || aContext.aComm.IsCancel)
                    {
                        return;
                    }
                    DbConnection _Conn = aContext._DBHelper.Conn;
                    List<SqlWhere> _Wheres = new List<SqlWhere> { ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUuids) };
                    DbCommand _Update = ideaDal.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                    DbCommand _Tag = ideaDal.GetDefaultTagCommand(_Conn, 0);
                    List<MIdea> _Rows = new List<MIdea>();
                    using (DbDataReader _Reader = ideaDal.ExecuteReader(ideaDal.GetSelectCommand(_Conn, _Wheres, null, null, _SelectColumns)))
                    {
                        while (_Reader != null && _Reader.Read())
                        {
                            MIdea _Row = new MIdea();
                            ReaderToModel(_Reader, _Row, _SelectColumns);
                            _Rows.Add(_Row);
                        }
                    }
                    foreach (MIdea _Row in _Rows)
                    {
                        if (!_TaskResult || aContext.aComm.IsCancel)
                        {
                            return;
                        }
                        aSet(_Row);
                        _Row.Tag = BGroup.EditedTag(_Row.Tag);
                        _Row.LastUpdateTime = _UpdateTime;
                        ideaDal.SetParameter(_Update, JW_Idea.UUID, _Row.UUID);
                        ideaDal.SetParameter(_Update, _Row, _UpdateColumns);
                        ideaDal.ExecuteNonQuery(_Update);
                        ideaDal.SetParameter(_Tag, JW_Idea.UUID, _Row.UUID);
                        ideaDal.ExecuteNonQuery(_Tag);
                        aContext._TreeStatus.Add(EDataType.Idea, _Row.GroupUUID);
                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        aContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        private sealed class EditPauseTask : ColumnEditBatch
        {
            public EditPauseContext Owner;

            internal void ProcessIdeaPause(List<long> taskUuid)
            {
                Run(Owner, taskUuid, aRow => aRow.Pause = Owner.aData);
            }
        }

        private sealed class EditUrlTask : ColumnEditBatch
        {
            public EditUrlContext Owner;

            internal void RunShowUrlUpdate(List<long> taskUuid)
            {
                Run(Owner, taskUuid, aRow => aRow.MobileShowUrl = Owner.aData);
            }
        }

        private sealed class VisitUrlTask : ColumnEditBatch
        {
            public ShowUrlCommand Parent;

            internal void RunVisitUrlUpdate(List<long> taskUuid)
            {
                Run(Parent, taskUuid, aRow => aRow.MobileVisitUrl = Parent.aData);
            }
        }

        private sealed class MedicalTask : ColumnEditBatch
        {
            public MedicalCommand Parent;

            internal void RunMedicalUpdate(List<long> taskUuid)
            {
                Run(Parent, taskUuid, aRow => aRow.IsMedical = Parent.aData);
            }
        }

        /// <summary>
        /// 新增的一批：所给的每个单元下加一条所给创意的副本（新UUID、无ID、标为新增）
        /// </summary>
        private sealed class AddTask
        {
            public AddContext Source;
            public SqlColumn[] _ParentSelectColumns;
            public int _TaskTotalCount;
            public int _TaskCurrentCount;
            public bool _TaskResult;

            internal void RunGroupCopy(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult || Source.aComm.IsCancel)
                    {
                        return;
                    }
                    foreach (MGroup _Group in BGroup.GetListFull(Source._DBHelper.Conn, taskUuid, _ParentSelectColumns))
                    {
                        if (!_TaskResult || Source.aComm.IsCancel)
                        {
                            return;
                        }
                        MIdea _Idea = CopyOf(Source.aData);
                        SetAddDefault(Source.aKey, _Idea);
                        _Idea.PlanUUID = _Group.PlanUUID;
                        _Idea.PlanID = _Group.PlanID;
                        _Idea.GroupUUID = _Group.UUID;
                        _Idea.GroupID = _Group.ID;
                        _Idea.Tag = ETagType.Add;
                        UpdateRepeat(_Idea);
                        UpdateBak(_Idea);
                        Insert(Source._DBHelper.Conn, new List<MIdea> { _Idea });
                        Source._GridAgent.Add(EDataType.Idea, _Group.UUID, _Idea.UUID);
                        Source._TreeStatus.Add(EDataType.Idea, _Group.UUID);
                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        Source.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 还原的一批（RunRestoreDelete 在 BIdea.DeleteUrlWordRows）
        /// </summary>
        private sealed partial class ParentLinkTask
        {
            public GroupSourceCommand Context;
            public SqlColumn[] _SelectColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskTotalCount;
            public int _TaskCurrentCount;
            public bool _TaskResult;
        }

        /// <summary>
        /// 创意表的一列
        /// </summary>
        private static SqlColumn IdeaColumn(string aName)
        {
            return new SqlColumn { ColumnName = aName, TableName = JW_Idea.TableName };
        }

        /// <summary>
        /// 创意表的各列
        /// </summary>
        private static SqlColumn[] IdeaColumns(params string[] aNames)
        {
            return Array.ConvertAll(aNames, IdeaColumn);
        }

        /// <summary>
        /// 这些UUID中是否有创意
        /// </summary>
        private static bool IdeaExists(DbConnection aConn, List<long> aUuids)
        {
            return aUuids != null && aUuids.Count > 0 && GetCount(aConn, new List<SqlWhere> { ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUuids) }) > 0;
        }

        /// <summary>
        /// 文字是否为本地文件路径（如 C:\a.jpg、file:///a.jpg）
        /// </summary>
        private static bool IsUriPath(string aText)
        {
            Uri _Uri;
            return !string.IsNullOrEmpty(aText) && Uri.TryCreate(aText, UriKind.Absolute, out _Uri) && _Uri.IsFile;
        }
    }
}
