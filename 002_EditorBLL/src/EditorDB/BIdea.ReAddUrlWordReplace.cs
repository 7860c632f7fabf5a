/*
 * Implements bulk edits on creative (Idea) rows: deleting selected rows, deleting or copying every
 * row under a parent group, rewriting URL columns, and find-and-replace across chosen text
 * columns. Each method reads rows, either by batches of selected UUIDs or by group, and decides
 * per row by its Tag. A row tagged Add is physically deleted or keeps its tag, while any other row
 * is tagged Delete or Update, with SrcUUID set to its own UUID. The methods that build their own
 * DBHelper open a transaction, process batches in Parallel.ForEach, and commit or roll back as a
 * whole. Grid index and tree status changes are staged in factories and committed only after the
 * database commit. ParentDelete and ParentDeleteReAdd work on the caller's connection and
 * factories and commit nothing themselves.
 */
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalSQLite.EditorDB;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Pro.Common;
using Pro.QH360API;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {
        /// <summary>
        /// 删除后重新添加
        /// </summary>
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            //----------定义公用参数-------------//
            DBHelper _DBHelper = new DBHelper(aKey);//使用可以提交和回滚的SqlHelper
            // The transaction opens before the try block, so the finally below releases the writer
            // on every exit, including the early cancel return.
            _DBHelper.BeginTransaction();

            // Grid index deletions and tree status marks gathered in these factories take effect
            // only through their Commit calls, which run after the database commit.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);//Agent
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);//TreeStatus

            try
            {
                //----------命令取消-------------//
                if (aComm.IsCancel)
                {
                    return false;
                }

                //------------SQLCommand创建-----------------//

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                    new SqlColumn{ColumnName=JW_Idea.UUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.PlanUUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.GroupUUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.Tag,TableName=JW_Idea.TableName},
                };
                // Only Tag and LastUpdateTime are written for rows that are kept and marked
                // Delete; the UUID is bound separately as the row key.
                string[] _UpdateColumns = new string[] {
                        JW_Idea.Tag,
                        JW_Idea.LastUpdateTime
                    };

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // The selected ids are split into chunks sized by EditorConfig.TaskCount, and each
                // chunk runs in parallel on the one transaction connection of _DBHelper.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (aUuidList) =>
                {
                    //更新语句
                    DbCommand _Update = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand _Delete = ideaDal.GetDeleteCommand(_DBHelper.Conn, 0);

                    //查询语句
                    List<SqlWhere> _SelectWhereList = new List<SqlWhere>();
                    // The select is limited to this chunk's UUIDs and reads only the four listed
                    // columns, which are all the per-row decision below needs.
                    SqlWhere _SelectWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUuidList);
                    _SelectWhereList.Add(_SelectWhere);

                    using (var reader = ideaDal.ExecuteReader(ideaDal.GetSelectCommand(_DBHelper.Conn, _SelectWhereList, null, null, _SelectColumns)))
                    {
                        // A null reader skips the chunk without raising an error.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (aComm.IsCancel)
                                {
                                    // The return only leaves this chunk's lambda; other chunks see
                                    // the same IsCancel flag, and the check after Parallel.ForEach
                                    // turns the cancel into a rollback.
                                    return;
                                }

                                MIdea _OldModel = new MIdea();
                                ReaderToModel(reader, _OldModel, _SelectColumns);

                                // A row tagged Add is removed outright, both its grid index entry
                                // and its database row, while any other row stays in the table and
                                // is marked Delete with the current time.
                                if (_OldModel.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.Idea, _OldModel.UUID);

                                    ideaDal.SetParameter(_Delete, JW_Idea.UUID, _OldModel.UUID);
                                    ideaDal.ExecuteNonQuery(_Delete);
                                }
                                else
                                {
                                    _OldModel.Tag = ETagType.Delete;
                                    _OldModel.LastUpdateTime = DateTime.Now;

                                    ideaDal.SetParameter(_Update, JW_Idea.UUID, _OldModel.UUID);

                                    // This overload binds Tag and LastUpdateTime from _OldModel,
                                    // and the UUID bound just above selects the row to update.
                                    ideaDal.SetParameter(_Update, _OldModel, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(_Update);
                                }

                                // The row's group is marked in the tree status whichever branch
                                // ran.
                                _TreeStatus.Add(EDataType.Idea, _OldModel.GroupUUID);
                            }
                        }
                    }
                });

                // Because all chunks write through one transaction, a cancel seen in any chunk
                // undoes the writes of every chunk at once.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database commit comes first, so if it throws, control goes to the catch
                    // and the grid index and tree status commits below are not reached.
                    _DBHelper.Commit();

                    _GridAgent.Commit();
                    _TreeStatus.Commit();

                    return true;
                }
            }
            catch (Exception e)
            {
                // An exception from any chunk reaches here (Parallel.ForEach wraps it in an
                // AggregateException), and the whole transaction is rolled back before logging.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);

                return false;
            }
            finally
            {
                // Runs on every exit path, including the cancel returns and the catch.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Deletes every creative in group aGroupUUID on the caller's connection, using the same
        /// Tag rule as DeleteReAdd. It neither begins nor commits a transaction, and grid and tree
        /// changes are only staged in the caller's factories. A cancel in the middle of the loop
        /// returns false after earlier rows have already been written.
        /// </summary>
        public static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aGroupUUID)
        {
            try
            {
                //----------命令取消-------------//
                if (aComm.IsCancel)
                {
                    return false;
                }

                //------------SQLCommand创建-----------------//

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                    new SqlColumn{ColumnName=JW_Idea.UUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.GroupUUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.Tag,TableName=JW_Idea.TableName},
                };
                string[] _UpdateColumns = new string[] {
                        JW_Idea.Tag,
                        JW_Idea.LastUpdateTime
                    };

                // Used as a set of group ids, with key and value equal. Since the select matches
                // GroupUUID equal to aGroupUUID, it holds at most that one id.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _WhereList = new List<SqlWhere>();
                SqlWhere _Where_GroupUUID = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, aGroupUUID);
                _WhereList.Add(_Where_GroupUUID);
                //更新语句
                DbCommand _SelectReader = ideaDal.GetSelectCommand(aConn, _WhereList, null, null, _SelectColumns);
                // One update command and one delete command are reused for every row, with
                // parameters rebound before each execution, because this loop runs sequentially.
                DbCommand _Update = ideaDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _Delete = ideaDal.GetDeleteCommand(aConn, 0);
                using (var reader = ideaDal.ExecuteReader(_SelectReader))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MIdea _OldModel = new MIdea();
                            ReaderToModel(reader, _OldModel, _SelectColumns);

                            // A row tagged Add is removed from the grid index and deleted, while
                            // any other row is tagged Delete with the current time.
                            if (_OldModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Idea, _OldModel.UUID);

                                ideaDal.SetParameter(_Delete, JW_Idea.UUID, _OldModel.UUID);
                                ideaDal.ExecuteNonQuery(_Delete);
                            }
                            else
                            {
                                _OldModel.Tag = ETagType.Delete;
                                _OldModel.LastUpdateTime = DateTime.Now;

                                ideaDal.SetParameter(_Update, JW_Idea.UUID, _OldModel.UUID);

                                ideaDal.SetParameter(_Update, _OldModel, _UpdateColumns);
                                ideaDal.ExecuteNonQuery(_Update);
                            }

                            _ParentDic[_OldModel.GroupUUID] = _OldModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Idea, _OldModel.GroupUUID);
                        }
                    }
                }


                // Repeat validation runs only when the config flag is 0 and at least one row was
                // read, so an empty group skips it.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    BIdea.RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception e)
            {
                // Errors are logged and reported as false, and any rollback is left to the caller
                // that owns aConn.
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 父级删除后重新添加
        /// </summary>
        public static bool ParentDeleteReAdd(TaskCommand aComm,
            DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
            long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            // Each creative in the old group is copied under the new plan and group with a fresh
            // id. The old row is then removed or tagged Delete, like in ParentDelete.
            try
            {
                //----------命令取消-------------//
                if (aComm.IsCancel)
                {
                    return false;
                }

                //------------SQLCommand创建-----------------//

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                    new SqlColumn{ColumnName=JW_Idea.UUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.GroupUUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.Tag,TableName=JW_Idea.TableName},
                };
                string[] _UpdateColumns = new string[] {
                        JW_Idea.Tag,
                        JW_Idea.LastUpdateTime
                    };

                // Keys only the old group id, because every row read matches aOldGroupUUID.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _WhereList = new List<SqlWhere>();
                SqlWhere _Where_OldGroupUUID = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, aOldGroupUUID);
                _WhereList.Add(_Where_OldGroupUUID);

                //更新语句
                DbCommand _SelectReader = ideaDal.GetSelectCommand(aConn, _WhereList, null, null, _SelectColumns);
                DbCommand _Update = ideaDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _Delete = ideaDal.GetDeleteCommand(aConn, 0);
                using (var reader = ideaDal.ExecuteReader(_SelectReader))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MIdea _OldModel = new MIdea();
                            ReaderToModel(reader, _OldModel, _SelectColumns);

                            // Each row draws its own id from GuidFactory for aKey. That id is
                            // passed to GetCopyCommand and registered in the grid index under
                            // aNewGroupUUID.
                            long _GuidAdd = GuidFactory.GetGuid(aKey);

                            // The copy is built from _OldModel.UUID, so it runs before the delete
                            // below can remove a row tagged Add.
                            DbCommand _AddCopyDelete = ideaDal.GetCopyCommand(aConn, _OldModel.UUID, aNewPlanUUID, 0, aNewGroupUUID, 0, _GuidAdd);
                            ideaDal.ExecuteNonQuery(_AddCopyDelete);
                            // The new copy is indexed under the new group whatever the old row's
                            // tag is.
                            aGridAgent.Add(EDataType.Idea, aNewGroupUUID, _GuidAdd);

                            if (_OldModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Idea, _OldModel.UUID);

                                ideaDal.SetParameter(_Delete, JW_Idea.UUID, _OldModel.UUID);
                                ideaDal.ExecuteNonQuery(_Delete);
                            }
                            else
                            {
                                _OldModel.Tag = ETagType.Delete;
                                _OldModel.LastUpdateTime = DateTime.Now;

                                ideaDal.SetParameter(_Update, JW_Idea.UUID, _OldModel.UUID);

                                ideaDal.SetParameter(_Update, _OldModel, _UpdateColumns);
                                ideaDal.ExecuteNonQuery(_Update);
                            }

                            // Only the old group goes to RepeatValid and the tree status; the new
                            // group appears only in the grid index add above.
                            _ParentDic[_OldModel.GroupUUID] = _OldModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Idea, _OldModel.GroupUUID);
                        }
                    }
                }


                // Same guard as in ParentDelete: this runs only if the flag is 0 and the old group
                // had at least one row.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    BIdea.RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                return false;
            }
        }



        /// <summary>
        /// Applies the URL edits in aData to the selected creatives in one transaction and returns
        /// the outcome in AdvEditResult.Result. The grid index is not touched; only the groups of
        /// changed rows are marked in the tree status.
        /// </summary>
        public static AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            //----------定义公用参数-------------//
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();

            try
            {
                //----------命令取消-------------//
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                //------------SQLCommand创建-----------------//

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                    new SqlColumn{ColumnName=JW_Idea.UUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.GroupUUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.Tag,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.SrcUUID,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.VisitUrl,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.ShowUrl,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.MobileVisitUrl,TableName=JW_Idea.TableName},
                    new SqlColumn{ColumnName=JW_Idea.MobileShowUrl,TableName=JW_Idea.TableName},
                };

                // The three bookkeeping columns are always written, and the URL columns named in
                // aData.Coloums are appended. The select above reads all four URL columns, so any
                // of them can be written back.
                List<string> _UpdateColumns = new List<string>() {
                    JW_Idea.Tag,
                    JW_Idea.SrcUUID,
                    JW_Idea.LastUpdateTime
                };
                if (aData.Coloums != null)
                {
                    _UpdateColumns.AddRange(aData.Coloums);
                }


                // One timestamp is taken before the loop, so every row edited in this call gets
                // the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (aUuidList) =>
                {
                    //实例化更新语法
                    DbCommand _DbCommand_Update = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());

                    //查询语句
                    List<SqlWhere> _SelectWhereList = new List<SqlWhere>();
                    SqlWhere _SelectWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUuidList);
                    _SelectWhereList.Add(_SelectWhere);

                    using (var reader = ideaDal.ExecuteReader(ideaDal.GetSelectCommand(_DBHelper.Conn, _SelectWhereList, null, null, _SelectColumns)))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                //----------命令取消-------------//
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MIdea _OldModel = new MIdea();
                                ReaderToModel(reader, _OldModel, _SelectColumns);

                                //修改数据
                                bool _IsEdit = URLEditFun(_OldModel, aData);

                                if (_IsEdit)
                                {
                                    //进度计数器
                                    Interlocked.Increment(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                    // A row still tagged Add keeps its tag. Any other row becomes
                                    // Update and records its own UUID in SrcUUID.
                                    if (_OldModel.Tag != ETagType.Add)
                                    {
                                        _OldModel.SrcUUID = _OldModel.UUID;
                                        _OldModel.Tag = ETagType.Update;
                                    }

                                    _OldModel.LastUpdateTime = _UpdateTime;

                                    ideaDal.SetParameter(_DbCommand_Update, JW_Idea.UUID, _OldModel.UUID);

                                    // Binds every update column from _OldModel, including SrcUUID
                                    // and the edited URL fields.
                                    ideaDal.SetParameter(_DbCommand_Update, _OldModel, _UpdateColumns.ToArray());
                                    ideaDal.ExecuteNonQuery(_DbCommand_Update);

                                    _TreeStatus.Add(EDataType.Idea, _OldModel.GroupUUID);
                                }
                            }
                        }
                    }
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    // As in DeleteReAdd, one rollback undoes the writes of all chunks.
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                else
                {
                    // Tree status is committed only after the database commit succeeds.
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                    _EditResult.Result = true;
                    return _EditResult;
                }

            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Edits the URL fields named in aModel.Coloums in place on aSource and reports whether any
        /// of them changed. Column names other than the four URL columns are ignored.
        /// </summary>
        public static bool URLEditFun(MIdea aSource, URLEditModel aModel)
        {
            bool _Result = false;
            try
            {
                // Each listed column is handled independently, so one column's helper failing to
                // apply an edit does not stop the others.
                foreach (string item in aModel.Coloums)
                {
                    switch (item)
                    {
                        case JW_Idea.ShowUrl:
                            // With IsSkipNull set, a null or empty ShowUrl is left untouched;
                            // without it, even an empty value is passed to the helper.
                            if (!aModel.IsSkipNull || !string.IsNullOrEmpty(aSource.ShowUrl))
                            {
                                
                                // The show URLs go through URLEditHelper.URLEdit, while the visit
                                // URLs below go through URLEditHttp.
                                URLEditResult _Show = URLEditHelper.URLEdit(aSource.ShowUrl, aModel);
                                if (_Show.Result)
                                {
                                    // The field changes only when the helper reports Result true,
                                    // and that also sets the return flag.
                                    aSource.ShowUrl = _Show.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case JW_Idea.VisitUrl:
                            // Same skip rule as ShowUrl, applied to VisitUrl.
                            if (!aModel.IsSkipNull || !string.IsNullOrEmpty(aSource.VisitUrl))
                            {
                                
                                URLEditResult _Visit = URLEditHelper.URLEditHttp(aSource.VisitUrl, aModel);
                                if (_Visit.Result)
                                {
                                    aSource.VisitUrl = _Visit.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case JW_Idea.MobileShowUrl:
                            // Same skip rule, applied to MobileShowUrl.
                            if (!aModel.IsSkipNull || !string.IsNullOrEmpty(aSource.MobileShowUrl))
                            {
                                
                                URLEditResult _MobileShow = URLEditHelper.URLEdit(aSource.MobileShowUrl, aModel);
                                if (_MobileShow.Result)
                                {
                                    aSource.MobileShowUrl = _MobileShow.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case JW_Idea.MobileVisitUrl:
                            // Same skip rule, applied to MobileVisitUrl.
                            if (!aModel.IsSkipNull || !string.IsNullOrEmpty(aSource.MobileVisitUrl))
                            {
                                
                                URLEditResult _MobileFirst = URLEditHelper.URLEditHttp(aSource.MobileVisitUrl, aModel);
                                if (_MobileFirst.Result)
                                {
                                    aSource.MobileVisitUrl = _MobileFirst.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                    }
                }
                
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. Fields changed before it stay changed,
                // and the flag reached so far is returned.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }

        /// <summary>
        /// 单元字词替换
        /// </summary>
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            //----------定义公用参数-------------//
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();

            try
            {

                //----------命令取消-------------//
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                //------------SQLCommand创建-----------------//

                //需要更新的列
                List<string> _UpdateColumns = new List<string>() {
                    JW_Idea.Tag,
                    JW_Idea.SrcUUID,
                    JW_Idea.LastUpdateTime
                };

                // When NeedRepeat finds a column in aData.Coloums that needs it, or a backup is
                // requested, GroupUUID and Repeat join the update list and affected groups are
                // collected for RepeatValid.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);//是否需要重复性验证
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.AddRange(new[] { JW_Idea.GroupUUID, JW_Idea.Repeat });
                }
                // The columns being replaced are written back from the model after ReplaceWords
                // has changed them.
                _UpdateColumns.AddRange(aData.Coloums);

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                //更新表达式
                Regex _Regex = null;
                // Escaping applies under every option. For example, a FindString of a.b becomes
                // the pattern a\.b, which matches a.b but not axb.
                string _FindString = Regex.Escape(aData.FindString);
                RegexOptions _RegOpt = RegexOptions.IgnoreCase;
                // Case makes the match case-sensitive, MatchWord adds word boundaries while
                // ignoring case, Both does both, and None ignores case. Any other value keeps the
                // IgnoreCase default.
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _RegOpt = RegexOptions.None;
                        break;
                    case EWordReplaceOpt.MatchWord:
                        // FindString is escaped before it goes into the pattern, so regex
                        // metacharacters match literally. With word boundaries, "car" matches "car" but not "cart".
                        _FindString = @"\b" + _FindString + @"\b";
                        break;
                    case EWordReplaceOpt.Both:
                        _RegOpt = RegexOptions.None;
                        _FindString = @"\b" + _FindString + @"\b";
                        break;
                    case EWordReplaceOpt.None:
                        _RegOpt = RegexOptions.IgnoreCase;
                        break;
                }
                // This single Regex instance is shared by all the parallel chunks below.
                _Regex = new Regex(_FindString, _RegOpt);


                // A single timestamp for the whole call, as in URLEdit.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (aUuidList) =>
                {
                    //实例化更新语法
                    DbCommand _DbCommand_Update = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());

                    //查询语句
                    List<SqlWhere> _SelectWhereList = new List<SqlWhere>();
                    SqlWhere _SelectWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUuidList);
                    _SelectWhereList.Add(_SelectWhere);

                    // No column list is given, so the full row is read. ReplaceWords may touch any
                    // of aData.Coloums, and the update writes back GroupUUID and Repeat as well.
                    var DBReader = ideaDal.ExecuteReader(ideaDal.GetSelectCommand(_DBHelper.Conn, _SelectWhereList, null, null));
                    {
                        while (DBReader.Read())
                        {
                            //----------命令取消-------------//
                            if (aComm.IsCancel)
                            {
                                // The break only ends this chunk's read loop. The reader is still
                                // closed below, and the cancel check after Parallel.ForEach rolls
                                // back.
                                break;
                            }

                            MIdea _OldModel = new MIdea();
                            ReaderToModel(DBReader, _OldModel);

                            //修改数据
                            bool _IsEdit = ReplaceWords(_OldModel, _Regex, aData);

                            if (_IsEdit)
                            {
                                //进度计数器
                                Interlocked.Increment(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                // Same Tag rule as URLEdit: Add stays Add, and any other tag
                                // becomes Update with SrcUUID set to the row's own UUID.
                                if (_OldModel.Tag != ETagType.Add)
                                {
                                    _OldModel.SrcUUID = _OldModel.UUID;
                                    _OldModel.Tag = ETagType.Update;
                                }

                                if (_NeedRepeat || aData.NeedBackup)
                                {
                                    // Each group is recorded once for RepeatValid. If two chunks
                                    // race on the same key, both store the same value, so the set
                                    // is unchanged.
                                    if (!_ParentDic.ContainsKey(_OldModel.GroupUUID))
                                    {
                                        _ParentDic[_OldModel.GroupUUID] = _OldModel.GroupUUID;
                                    }
                                }

                                // UpdateRepeat runs on every edited row. Its result is written
                                // only when Repeat is in the update list.
                                UpdateRepeat(_OldModel);
                                _OldModel.LastUpdateTime = _UpdateTime;

                                ideaDal.SetParameter(_DbCommand_Update, JW_Idea.UUID, _OldModel.UUID);

                                ideaDal.SetParameter(_DbCommand_Update, _OldModel, _UpdateColumns.ToArray());
                                ideaDal.ExecuteNonQuery(_DbCommand_Update);

                                // With NeedBackup, the edited row's UUID is registered in the grid
                                // index under its group, and that index is committed below only in
                                // the same case.
                                if (aData.NeedBackup)
                                {
                                    _GridAgent.Add(EDataType.Idea, _OldModel.GroupUUID, _OldModel.UUID);
                                }
                                _TreeStatus.Add(EDataType.Idea, _OldModel.GroupUUID);
                            }
                        }
                    }
                    // Closes this chunk's reader after the loop, also after a cancel break.
                    DBReader.Close();
                });

                // RepeatValid uses the transaction connection and runs before the commit decision,
                // so anything it does there is covered by the commit or rollback below.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        BIdea.RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // A cancel from any chunk rolls back every chunk's writes in the shared
                // transaction.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The database commit precedes the grid index and tree status commits. An
                // exception from it goes to the catch, so those later commits are skipped.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                // Any failure, including one wrapped by Parallel.ForEach, rolls back the
                // transaction, is logged and returns Result false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Releases the writer on every path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
