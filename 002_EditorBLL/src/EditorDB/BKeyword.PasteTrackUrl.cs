/*
 * Pastes keywords into target groups and rewrites URL tracking parameters on keywords, all as
 * database writes on the keyword table. RunPasteGroupsWithSplit copies rows and RunPasteGroups
 * moves them. Each opens its own transaction, splits the source UUIDs into chunks and runs the
 * chunks with Parallel.ForEach on one shared connection. Touched group UUIDs go into a
 * ConcurrentDictionary, and RepeatValid runs over those groups unless
 * EditorConfig.IgnoreRepeatCheck is set. The database is then committed before the grid index and
 * tree status, or rolled back on cancel or worker failure. ParentPaste works inside a caller's
 * connection and factories and never commits, while TrackURL applies URLTrackFun row by row in its
 * own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Pro.Common;
using Editor.DalInterface.EditorDB;
using Editor.DalInterface.Basic;
using Editor.Domain.SQL.Enum;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Error;
using Editor.BLL.Validate;
using Editor.Domain.Config;
using Editor.BLL.Factory;
using System.Collections.Concurrent;using System.Runtime.CompilerServices;
namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 关键字
    /// </summary>
    public partial class BKeyword
    {
        #region 复制粘贴

        /// <summary>
        /// Copies every keyword in aModel.Indexs into every group in aParentIndexs. Each copy gets
        /// a new UUID, the parent's plan and group values, ID 0 and Tag Add, and its source row is
        /// rewritten with Tag Update. Returns true only after all commits; returns false on cancel,
        /// on any worker exception or on any exception outside the workers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private static  bool RunPasteGroupsWithSplit(TaskCommand aComm, DBKey aKey,
    List<long> aParentIndexs, CopyCutPasteModel aModel)
        {
            // The transaction starts before the try, so the finally block releases the writer on
            // every return path, including the early cancel return.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // The grid index and tree status factories are committed only after the database
            // commit further down; no rollback path calls their Commit.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;

                // ReaderToModel fills _source from just these six columns, and Tag among them is
                // read for the copy.
                SqlColumn[] _SelectColumns ={ 
                      new SqlColumn(){ColumnName =JW_Keyword.UUID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.ID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.PlanUUID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.GroupUUID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.PlanID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.Tag,TableName=JW_Keyword.TableName}
                };
                // Only Tag and LastUpdateTime are written back to the source row after it has been
                // copied.
                string[] _UpdateColumns =
                {
                    JW_Keyword.Tag
                    ,JW_Keyword.LastUpdateTime
                };
                // Used as a set of touched group UUIDs, with the value equal to the key, so a
                // group pasted into many times appears once; it is concurrent because parallel
                // workers write to it.
                ConcurrentDictionary<long, long> _ParentDic =
                new ConcurrentDictionary<long, long>();
              
                // The starting progress total is keywords times parents; for example, 3 keywords
                // into 2 groups gives 6, and the workers below raise it further.
                int _TaskTotalCount = aModel.Indexs.Count * aParentIndexs.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                foreach (var parent in aParentIndexs)
                {
                    // A worker failure or cancel stops the loop before the next parent, and the
                    // rows written for earlier parents are then undone by the rollback below.
                    if (!_TaskResult || aComm.IsCancel) break;
                    // The parent group is loaded once per target and supplies the UUID, PlanUUID,
                    // PlanID and ID stamped on each copy.
                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, parent);
                    // The same source list is split again for each parent, into chunks sized by
                    // EditorConfig.TaskCount, and each chunk becomes one parallel work item.
                    var splitUuids = TaskSplitHelper<long> .SplitCollectionsByPer(aModel.Indexs, EditorConfig.TaskCount);
                    // Parallel.ForEach returns only after every chunk is done, so the next
                    // parent's copies start only after this parent's copies have finished.
                    Parallel.ForEach(splitUuids, splitItem =>
                    {
                        // Every worker uses the helper's single connection, so all writes fall
                        // inside the one transaction begun above.
                        DbConnection _Conn = _DBHelper.Conn;
                        {
                        try
                        {
                            foreach (long i in splitItem)
                            {
                                _TaskTotalCount++;
                                if (aComm.IsCancel) break;
                                // Progress is reported with the running counter against the
                                // running total, both shared by all workers.
                                aComm.ReportValue(_TaskCurrentCount++, _TaskTotalCount);
                                // The select is built per keyword, filtered on UUID equal to i and
                                // limited to _SelectColumns; the update command is built with UUID
                                // 0 and gets its real UUID set below.
                                DbCommand CopyComm = keywordDal.GetSelectCommand(_Conn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, i) }, null, null, _SelectColumns);
                                DbCommand FixComm = keywordDal.GetUpdateCommand(_Conn, 0L, _UpdateColumns);
                                // The source row is read by its UUID, copied once and its Tag
                                // rewritten; the loop ends after that copy or when no row comes
                                // back (the select still matches a fixed source, so it must not
                                // run again).
                                while (true)
                                {
                                    using (DbDataReader _Reader = keywordDal.ExecuteReader(CopyComm))
                                    {
                                    if (_Reader != null && _Reader.Read())
                                    {
                                        MKeyword _source = new MKeyword();
                                        ReaderToModel(_Reader, _source, _SelectColumns);

                                        // Each copy gets a fresh UUID from GuidFactory for this
                                        // key, so the same source pasted into two groups yields
                                        // two distinct rows.
                                        long _Newuuid = GuidFactory.GetGuid(aKey);
                                        DbCommand AddCommand = keywordDal.GetInsertCommand(_Conn);
                                        // The source values are set first, and the calls that
                                        // follow override UUID, group, plan, ID and Tag, so those
                                        // overrides must stay after this line.
                                        keywordDal.SetParameter(AddCommand, _source);
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.UUID, _Newuuid);
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.GroupUUID, _ParentGroup.UUID);
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.PlanUUID, _ParentGroup.PlanUUID);
                                        // ID 0 leaves the copy without the source's ID.
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.ID, 0L);
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.PlanID, _ParentGroup.PlanID);
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.GroupID, _ParentGroup.ID);
                                        // Both branches of the conditional give Add, so every
                                        // inserted copy carries Tag Add.
                                        keywordDal.SetParameter(AddCommand, JW_Keyword.Tag, _source.Tag == ETagType.Add ? ETagType.Add : ETagType.Add);
                                        keywordDal.ExecuteNonQuery(AddCommand);
                                        // Registers the new row in the grid index under the target
                                        // group, marks that group in tree status and records it
                                        // for the repeat check.
                                        _GridAgent.Add(EDataType.Keyword, _ParentGroup.UUID, _Newuuid);
                                        _TreeStatus.Add(EDataType.Group, _ParentGroup.UUID);
                                        _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                                        // The source row is kept and stamped Update with the
                                        // current time.
                                        _source.Tag = ETagType.Update;
                                        _source.LastUpdateTime = DateTime.Now;
                                        keywordDal.SetParameter(FixComm, _source, _UpdateColumns);
                                        keywordDal.SetParameter(FixComm, JW_Keyword.UUID, _source.UUID);
                                        keywordDal.ExecuteNonQuery(FixComm);
                                        break;
                                    }
                                    else { break; }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any worker can set this flag but only ever to false; it is read
                            // after all parents to choose between rollback and commit.
                            _TaskResult = false;
                            // An exception ends only this chunk, so other chunks keep running, but
                            // the flag makes the whole paste roll back.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                        }
                    });
                }

                // The duplicate check runs on the same connection before the commit, and only over
                // the groups that received copies.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                

                // A cancel or a worker failure throws away every row written by this paste.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first and then the grid index and tree status, so those are
                // never committed for a rolled-back paste.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // This path covers exceptions from the parent lookup, the parallel loop or
                // RepeatValid; worker exceptions are caught inside the workers and only set the
                // flag.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
               
            }
            return true;
        }

        /// <summary>
        /// Moves the keywords in aModel.Indexs under each parent group by rewriting their group and
        /// plan columns in place, so their UUIDs are kept. With several parents, each pass rewrites
        /// the same rows, so the last parent processed ends up holding them. The transaction,
        /// commit and rollback rules are the same as in RunPasteGroupsWithSplit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private static  bool RunPasteGroups(TaskCommand aComm, DBKey aKey,
    List<long> aParentIndexs, CopyCutPasteModel aModel)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                // The initial total is keywords times parents, and the workers raise it as they
                // go.
                int _TaskTotalCount = aModel.Indexs.Count * aParentIndexs.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                foreach (var parent in aParentIndexs)
                {
                    if (!_TaskResult || aComm.IsCancel) break;
                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, parent);
                    var splitUuids = TaskSplitHelper<long> .SplitCollectionsByPer(aModel.Indexs, EditorConfig.TaskCount);
                    Parallel.ForEach(splitUuids, splitItem =>
                    {
                        DbConnection _Conn = _DBHelper.Conn;
                        {
                        try
                        {
                            foreach (long i in splitItem)
                            {
                                _TaskTotalCount++;
                                if (aComm.IsCancel) break;
                                aComm.ReportValue(_TaskCurrentCount++, _TaskTotalCount);
                                // The full row is selected only to confirm that UUID i exists; a
                                // missing UUID is skipped without an error.
                                using (DbDataReader _Reader = keywordDal.ExecuteReader(keywordDal.GetSelectCommand(_Conn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, i) }, null, null)))
                                {
                                if (_Reader != null && _Reader.Read())
                                {
                                    // Only the four parent columns are updated, so Tag and the
                                    // other fields of a moved keyword stay as they were.
                                    string[] _UpdateColumns ={ 
                            JW_Keyword.GroupUUID
                            ,JW_Keyword.PlanUUID
                            ,JW_Keyword.GroupID
                            ,JW_Keyword.PlanID
                            };
                                    DbCommand UpdateCommad = keywordDal.GetUpdateCommand(_Conn, 0L, _UpdateColumns);
                                    // The UUID parameter is set after the command was built with
                                    // 0, which selects the row being moved.
                                    keywordDal.SetParameter(UpdateCommad, JW_Keyword.UUID, i);
                                    keywordDal.SetParameter(UpdateCommad, JW_Keyword.GroupUUID, _ParentGroup.UUID);
                                    keywordDal.SetParameter(UpdateCommad, JW_Keyword.PlanUUID, _ParentGroup.PlanUUID);
                                    keywordDal.SetParameter(UpdateCommad, JW_Keyword.GroupID, _ParentGroup.ID);
                                    keywordDal.SetParameter(UpdateCommad, JW_Keyword.PlanID, _ParentGroup.PlanID);
                                    keywordDal.ExecuteNonQuery(UpdateCommad);
                                    // The grid entry is deleted and then added again, which moves
                                    // it from its old group to the target group.
                                    _GridAgent.Delete(EDataType.Keyword, i);
                                    _GridAgent.Add(EDataType.Keyword, _ParentGroup.UUID, i);
                                    // Only the target group is marked in tree status and sent to
                                    // the repeat check; the group the keyword left is not
                                    // recorded.
                                    _TreeStatus.Add(EDataType.Group, _ParentGroup.UUID);
                                    _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                        }
                    });
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
              
            }
            return true;
        }

        /// <summary>
        /// Runs a group-level paste on the caller's connection and factories and does no begin,
        /// commit or rollback itself. Copy goes to CopyKeywordsOfGroup, which leaves the source
        /// keywords unchanged. Cut goes to CopyKeywordsOfPlan, which copies and then deletes or
        /// marks each source. Any other paste type returns true without doing anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) return false;
                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        return CopyKeywordsOfGroup(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    case CopyCutPasteType.Cut:
                        return CopyKeywordsOfPlan(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false, so the caller decides whether to
                // roll back.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies every keyword of aOldGroupUUID into the new group with fresh UUIDs and then
        /// removes or marks each source. It returns false on cancel, and rows already written stay
        /// on aConn for the caller to commit or roll back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private static bool CopyKeywordsOfPlan
(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) return false;

                // Tag is read for the delete-or-mark choice below, and GroupUUID so that the old
                // group can be recorded for tree status and the repeat check.
                SqlColumn[] aSelectColumns ={ 
                      new SqlColumn(){ColumnName =JW_Keyword.UUID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.ID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.PlanUUID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.GroupUUID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.PlanID,TableName=JW_Keyword.TableName}
                    ,new SqlColumn(){ColumnName =JW_Keyword.Tag,TableName=JW_Keyword.TableName}
                };
                string[] aUpdateColumns =
                {
                    JW_Keyword.Tag
                    ,JW_Keyword.LastUpdateTime
                };

                ConcurrentDictionary<long, long> _ParentDic =
                  new ConcurrentDictionary<long, long>();
                // The select matches every keyword whose GroupUUID equals the old group.
                SqlWhere _Where = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aOldGroupUUID);
                List<SqlWhere> _WhereList = new List<SqlWhere>();
                _WhereList.Add(_Where);
                DbCommand copycomm = keywordDal.GetSelectCommand(aConn, _WhereList, null, null, aSelectColumns);
                // The update and delete commands are built once with UUID 0 and reused for every
                // row; their UUID parameter is reset on each pass.
                DbCommand fixcomm = keywordDal.GetUpdateCommand(aConn, 0L, aUpdateColumns);
                DbCommand deletecom = keywordDal.GetDeleteCommand(aConn, 0L);
                using (DbDataReader _Reader = keywordDal.ExecuteReader(copycomm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel) return false;
                            MKeyword _source = new MKeyword();
                            ReaderToModel(_Reader, _source, aSelectColumns);
                           
                            long _Newuuid = GuidFactory.GetGuid(aKey);
                            // GetCopyCommand builds an insert from the source UUID with the new
                            // plan, group and UUID values.
                            DbCommand Newcomand = GetCopyCommand(aConn, _source.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, _Newuuid);
                            keywordDal.ExecuteNonQuery(Newcomand);
                            aGridAgent.Add(EDataType.Keyword, aNewGroupUUID, _Newuuid);
                            // Here the tree status marks type Keyword under the new group, whereas
                            // the Run methods mark type Group.
                            aTreeStatus.Add(EDataType.Keyword, aNewGroupUUID);
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                            // A source that was only ever created locally is deleted outright, and
                            // its grid entry is removed. Any other source is kept and marked
                            // Delete, so the move removes it from the platform.
                            if (_source.Tag == ETagType.Add)
                            { //新建的关键字 删除
                                aGridAgent.Delete(EDataType.Keyword, _source.UUID);
                                keywordDal.SetParameter(deletecom, JW_Keyword.UUID, _source.UUID);
                                keywordDal.ExecuteNonQuery(deletecom);
                            }
                            else 
                            { //其他非新建的
                                _source.Tag = ETagType.Delete;
                                _source.LastUpdateTime = DateTime.Now;
                                keywordDal.SetParameter(fixcomm, JW_Keyword.UUID, _source.UUID);
                                keywordDal.SetParameter(fixcomm, _source, aUpdateColumns);
                                keywordDal.ExecuteNonQuery(fixcomm);
                            }
                            // The source's old group is also recorded, so the repeat check covers
                            // both the group that was left and the group that was filled.
                            aTreeStatus.Add(EDataType.Keyword, _source.GroupUUID);
                            _ParentDic[_source.GroupUUID] = _source.GroupUUID;
                        }
                    }
                }
                // A cancel seen after the last row still returns false, before the repeat check
                // runs.
                if (aComm.IsCancel) return false;
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }                
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies every keyword of aOldGroupUUID into the new group with fresh UUIDs and leaves the
        /// source rows untouched. Cancel and error handling match CopyKeywordsOfPlan, and nothing
        /// is committed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        private static bool CopyKeywordsOfGroup
(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) return false;

                // Only UUID is needed because GetCopyCommand builds the copy from the source UUID.
                SqlColumn[] aSelectColumns ={ 
                      new SqlColumn(){ColumnName =JW_Keyword.UUID,TableName=JW_Keyword.TableName}
                };

                ConcurrentDictionary<long, long> _ParentDic =
                  new ConcurrentDictionary<long, long>();
                SqlWhere _Where = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aOldGroupUUID);
                List<SqlWhere> _WhereList = new List<SqlWhere>();
                _WhereList.Add(_Where);
                DbCommand copycomm = keywordDal.GetSelectCommand(aConn, _WhereList, null, null, aSelectColumns);
                using (DbDataReader _Reader = keywordDal.ExecuteReader(copycomm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel) return false;
                            MKeyword _source = new MKeyword();
                            ReaderToModel(_Reader, _source, aSelectColumns);
                            
                            long _Newuuid = GuidFactory.GetGuid(aKey);
                            DbCommand Newcomand = GetCopyCommand(aConn, _source.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, _Newuuid);
                            keywordDal.ExecuteNonQuery(Newcomand);
                            aGridAgent.Add(EDataType.Keyword, aNewGroupUUID, _Newuuid);
                            aTreeStatus.Add(EDataType.Keyword, aNewGroupUUID);
                            // Only the new group is recorded, since the source group is not
                            // changed.
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }
                if (aComm.IsCancel) return false;
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion
        #region 高级编辑
        /// <summary>
        /// 高级编辑URL追踪参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult TrackURL(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
             // Rewrites the URL tracking parameters of each keyword in UUIDs inside one
             // transaction. Each changed row gets Tag Update and one shared timestamp, and
             // SuccessCount grows with each pass that changed a row. Result is true only after the
             // commit; it is false on cancel, on a worker failure or on any exception.
             DBHelper _DBHelper = new DBHelper(aKey);
               _DBHelper.BeginTransaction();
             TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
             AdvEditResult _EditResult = new AdvEditResult();
             try
            {
                if (aComm.IsCancel)
                {
                    // A cancel seen before any work ends the task and returns a false result.
                    aComm.Complate(null, null, null, 0);
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The update writes Tag, LastUpdateTime and every column listed in the template;
                // for example, a template listing VisitUrl gives three columns.
                List<string> _UpdateColumns = new List<string> { 
                    JW_Keyword.Tag,
                    JW_Keyword.LastUpdateTime };
                if (aTemplate.URLModel.Coloums != null)
                {
                    _UpdateColumns.AddRange(aTemplate.URLModel.Coloums);
                }

                // One timestamp is taken for the whole run, so every row changed in it carries the
                // same LastUpdateTime.
                DateTime _UpdateTime=DateTime.Now;
                int _TaskTotalCount = UUIDs.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // UUIDs are split into chunks by EditorConfig.TaskCount, and the chunks run in
                // parallel on the helper's single connection.
                var splitUuids = TaskSplitHelper<long> .SplitCollectionsByPer(UUIDs, EditorConfig.TaskCount);
                Parallel.ForEach(splitUuids, splitItem =>
                {
                    DbConnection _Conn = _DBHelper.Conn;
                    {
                    try
                    {
                        foreach (long i in splitItem)
                        {
                            _TaskTotalCount++;
                            if (aComm.IsCancel) break;
                            aComm.ReportValue(_TaskCurrentCount++, _TaskTotalCount);
                            // The change list and group are per keyword; the group is the one used
                            // for tree status when something changed.
                            List<long> _ChangedIndexs = new List<long>();
                            long _GroupUUID = 0;
                            // Reads the row and applies the edit, and after a change it writes the
                            // row and reads the same UUID again. It stops when no row comes back
                            // or when the edit reports no change. A keyword can therefore be
                            // updated several times and be counted once for each update.
                            while (true)
                            {
                                using (DbDataReader _Reader = keywordDal.ExecuteReader(keywordDal.GetSelectCommand(_Conn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, i) }, null, null)))
                                {
                                if (_Reader != null && _Reader.Read())
                                {
                                    MKeyword _source = new MKeyword();
                                    // The full row is read without a column list, so URLTrackFun
                                    // sees VisitUrl and MobileVisitUrl and the update has every
                                    // field it writes.
                                    ReaderToModel(_Reader, _source);
                                    if (URLTrackFun(_source, aTemplate))
                                    {
                                        _source.Tag = ETagType.Update;
                                        _source.LastUpdateTime = _UpdateTime;
                                        // The update is filtered on the keyword's UUID and limited
                                        // to _UpdateColumns.
                                        Update(_Conn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, _source.UUID) }, new List<MKeyword> { _source }, _UpdateColumns.ToArray());
                                        _GroupUUID = _source.GroupUUID;
                                        _ChangedIndexs.Add(_source.UUID);
                                        continue;
                                    }
                                }
                                }
                                // Reached when the row is missing or the edit changed nothing, and
                                // it ends the loop for this keyword.
                                break;
                            }
                            if (_ChangedIndexs.Count > 0)
                            {
                                // The keyword's group is marked in tree status only if at least
                                // one update happened.
                                _TreeStatus.Add(EDataType.Keyword, _GroupUUID);
                                // Interlocked is used because parallel chunks add to the shared
                                // SuccessCount at the same time.
                                Interlocked.Add(ref _EditResult.SuccessCount, _ChangedIndexs.Count);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _TaskResult = false;
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                    }
                });

                // On rollback the returned result can still hold a nonzero SuccessCount from the
                // workers, but Result is false.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commits before the tree status, as in the paste methods.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // The writer is released on every return path, including the early cancel return.
                _DBHelper.ReleaseWriter();
               
            }

            
        }

        /// <summary>
        /// URL追踪参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool URLTrackFun(MKeyword aSource, MConditionTemplate aModel)
        {
            // Edits aSource in place for each column name in the template's column list. VisitUrl
            // and MobileVisitUrl are each passed through URLEditHelper.URLEditHttp, and other
            // names are ignored. Returns true if either URL was replaced.
            bool NeedUpdate = false;
            try
            {
                foreach (string _t in aModel.URLModel.Coloums)
                {
                    switch (_t)
                    {
                        case JW_Keyword.VisitUrl:
                            {
                                // The new value is taken only when the helper reports Result true;
                                // otherwise the URL stays as it was.
                                URLEditResult _Result = URLEditHelper.URLEditHttp(aSource.VisitUrl, aModel);
                                if (_Result.Result)
                                {
                                    aSource.VisitUrl = _Result.NewValue;
                                    NeedUpdate = true;
                                }
                                break;
                            }
                        case JW_Keyword.MobileVisitUrl:
                            {
                                URLEditResult _Result2 = URLEditHelper.URLEditHttp(aSource.MobileVisitUrl, aModel);
                                if (_Result2.Result)
                                {
                                    aSource.MobileVisitUrl = _Result2.NewValue;
                                    NeedUpdate = true;
                                }
                                break;
                            }
                        // Other column names are skipped here, yet TrackURL still includes them in
                        // the columns it writes.
                        default:
                            {
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so URLs already changed stay on aSource
                // and NeedUpdate keeps its value at that point, which may be true.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return NeedUpdate;
        }
        #endregion
    }
}
