using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 目标/考点型条目；主表 JW_ShortGuides ，聚合根下存在 JW_Detail
    /// </summary>
    public partial class BShortGuides
    {
        #region 编辑编键

        /// <summary>
        /// 仅暂停挂靠批量修改
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm,
            DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            // The transaction opens before the try block. Every exit below therefore ends in
            // Commit or Rollback, and the finally block always releases the writer.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // Tree statistics are kept here and written only after the database commit succeeds. A
            // cancelled or failed run leaves them untouched.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancellation is checked before any work, again at the start of each batch, and
                // again for every row read. A cancel at any point ends in a rollback.
                if (aComm.IsCancel) { return false; }

                // The selected columns are the ones the update writes back unchanged. GroupUUID is
                // read here so the update stores its current value instead of a model default.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn
                    {
                        ColumnName = JW_ShortGuides.UUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.GroupUUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                };

                // Only these columns are written. Pause and LastUpdateTime come from this call,
                // and GroupUUID is passed through as it was read.
                string[] _UpdateColumns = new string[]
                {
                    JW_ShortGuides.Pause,
                    JW_ShortGuides.GroupUUID,
                    JW_ShortGuides.LastUpdateTime,
                };

                // One timestamp is taken for the whole run, so every row edited in this call gets
                // the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;                

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // The selected ids are split into batches sized by EditorConfig.TaskCount. Each
                // batch runs one IN query and then updates its rows one at a time, all inside the
                // shared transaction.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aUuids =>
                {
                    // A batch that starts after a cancel does nothing. Rows already written are
                    // discarded by the rollback below.
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    var comm = _DBHelper.Conn.CreateCommand();

                    string _QueryIndex = _SelectColumns.First().ColumnName;

                    SqlWhere _SelectWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, _QueryIndex, aUuids);

                    DbCommand _SelectComm = guideDal.GetSelectCommand(
                        _DBHelper.Conn, new List<SqlWhere> { _SelectWhere }, null, null, _SelectColumns);

                    //更新
                    DbCommand _UpdateComm = ExtendAdRows.UpdateCommand(guideDal, _DBHelper.Conn, _UpdateColumns);

                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // This return leaves only the current batch. The check after
                                // Parallel.ForEach makes the run roll back.
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                MShortGuides _Node = new MShortGuides();

                                ReaderToModel(_Reader, _Node, _SelectColumns.ToArray());                                                                
                                
                                _Node.Pause=aData;
                                _Node.LastUpdateTime= _UpdateTime;

                                // The row key is its UUID, so ids that are not found in the table
                                // are skipped without error. An empty selection updates nothing
                                // and still commits.
                                guideDal.SetParameter(_UpdateComm, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.SetParameter(_UpdateComm, _Node, _UpdateColumns);
                                guideDal.ExecuteNonQuery(_UpdateComm);
                            }
                        }
                    }
                });

                // The cancel state is checked once more after all batches finish, so a cancel that
                // arrives mid-run never reaches Commit.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed before the tree status. If the database commit throws,
                // the catch rolls back and the tree status is never written.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // Any exception from any batch surfaces here, wrapped by Parallel.ForEach. It
                // rolls back the whole selection, not only the batch that failed, and the call
                // returns false.
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 描述右键联动修改
        /// 描述拓展
        /// 描述层级
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <param name="aColumn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey
            , List<long> aSelectedUuid, string aData, string aColumn)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                // aColumn is the one column this call really changes. GroupUUID and
                // GroupParentUUID are carried along so they are read and written back with their
                // stored values.
                List<string> _UpdateColumns = new List<string>
                {
                    aColumn,
                    JW_ShortGuides.GroupUUID,
                    JW_ShortGuides.LastUpdateTime,
                };

                
                // One timestamp is shared by every row edited in this run.
                DateTime _UpdateTime = DateTime.Now;                
                

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aUuids =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    var comm = _DBHelper.Conn.CreateCommand();
                    
                    string _QueryIndex = JW_ShortGuides.UUID;

                    SqlWhere _SelectWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, _QueryIndex, aUuids);

                    //只修改描述相关
                    List<SqlColumn> _SelectColumns = new List<SqlColumn>
                    {
                        new SqlColumn
                        {
                            ColumnName = JW_ShortGuides.UUID ,
                            TableName = JW_ShortGuides.TableName ,
                        } ,
                    };

                    // Every update column is also selected. This keeps each written column loaded
                    // from the row first, so columns the switch does not touch keep their stored
                    // values.
                    _SelectColumns.AddRange(_UpdateColumns.Select(col =>
                    {
                        return new SqlColumn()
                        {
                            ColumnName = col,
                            TableName = JW_ShortGuides.TableName,
                        };
                    }));

                    DbCommand _SelectComm = guideDal.GetSelectCommand(
                        _DBHelper.Conn, new List<SqlWhere> { _SelectWhere }, null, null
                        , _SelectColumns.ToArray());

                    //更新
                    DbCommand _UpdateComm = ExtendAdRows.UpdateCommand(guideDal, _DBHelper.Conn, _UpdateColumns.ToArray());

                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                MShortGuides _Node = new MShortGuides();

                                ReaderToModel(_Reader, _Node, _SelectColumns.ToArray());
                                
                                _Node.LastUpdateTime = _UpdateTime;

                                // If aColumn matches none of these cases, its own value is written
                                // back unchanged and only LastUpdateTime moves forward.
                                switch (aColumn)
                                {
                                    case JW_ShortGuides.DescriptionAppend:
                                        _Node.DescriptionAppend = aData;
                                        break;
                                    case JW_ShortGuides.DescriptionLiannan:
                                        _Node.DescriptionLiannan = aData;
                                        break;
                                    case JW_ShortGuides.DescriptionExtension:
                                        _Node.DescriptionExtension = aData;
                                        break;
                                    case JW_ShortGuides.Level:
                                        // A non-numeric aData makes Convert.ToInt32 throw. The
                                        // catch then rolls back the whole run and returns false.
                                        _Node.Level = Convert.ToInt32(aData);
                                        break;
                                }

                                guideDal.SetParameter(_UpdateComm, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.SetParameter(_UpdateComm, _Node, _UpdateColumns.ToArray());
                                guideDal.ExecuteNonQuery(_UpdateComm);
                            }
                        }
                    }
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 升阶

        /// <summary>
        /// 升阶到 3 和 4
        /// </summary>
        /// <param name="aKey"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDelete3And4(TaskCommand aComm, DBKey aKey, 
            List<long> aSelectedUuid)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                // These are all the description and video columns the tag rules below may rewrite.
                // Each one is selected first, so fields a rule leaves alone are written back as
                // stored.
                List<string> _UpdateColumns = new List<string>
                {
                    JW_ShortGuides.DescriptionTags,
                    JW_ShortGuides.DescriptionAppend,
                    JW_ShortGuides.DescriptionExtension,
                    JW_ShortGuides.DescriptionLiannan,
                    JW_ShortGuides.KaoTag,
                    JW_ShortGuides.KaoVideoUUID,
                    JW_ShortGuides.KaoVideoAttachUUID,
                    JW_ShortGuides.KaoVideoAttachHash,
                    JW_ShortGuides.KaoVideoDownloadUrl,
                    JW_ShortGuides.KaoVideoIsChecked,
                    JW_ShortGuides.KaoVideoAppend,
                    JW_ShortGuides.KaoVideoLiannanUUID,
                    JW_ShortGuides.KaoVideoLiannanAttachUUID,

                    JW_ShortGuides.KaoVideoLiannanAttachHash,
                    JW_ShortGuides.KaoVideoLiannanDownloadUrl,
                    JW_ShortGuides.KaoVideoLiannanIsChecked,
                    JW_ShortGuides.KaoVideoLiannanAppend,
                    JW_ShortGuides.GroupUUID,
                    JW_ShortGuides.LastUpdateTime,
                };
                
                DateTime _UpdateTime = DateTime.Now;
                

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aUuids =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    var comm = _DBHelper.Conn.CreateCommand();
                    
                    string _QueryIndex = JW_ShortGuides.UUID;

                    SqlWhere _SelectWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, _QueryIndex, aUuids);

                    List<SqlColumn> _SelectColumns = new List<SqlColumn>
                    {
                        new SqlColumn
                        {
                            ColumnName = JW_ShortGuides.UUID ,
                            TableName = JW_ShortGuides.TableName ,
                        } ,
                    };

                    // The select list mirrors the update list, with UUID added as the row key.
                    _SelectColumns.AddRange(_UpdateColumns.Select(col =>
                    {
                        return new SqlColumn()
                        {
                            ColumnName = col,
                            TableName = JW_ShortGuides.TableName,
                        };
                    }));
                    
                    DbCommand _SelectComm = guideDal.GetSelectCommand(
                        _DBHelper.Conn, new List<SqlWhere> { _SelectWhere }, null, null
                        , _SelectColumns.ToArray());
                    
                    DbCommand _UpdateComm = ExtendAdRows.UpdateCommand(guideDal, _DBHelper.Conn, _UpdateColumns.ToArray());

                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                MShortGuides _Node = new MShortGuides();

                                ReaderToModel(_Reader, _Node, _SelectColumns.ToArray());

                                // This check runs first, so any tag in TagT4_T6 takes this branch
                                // before the single-value checks below. The combined text is
                                // Append followed by Extension, or by Liannan when Extension is
                                // null or empty. For example, Append "A", Extension "" and Liannan
                                // "L" give "AL".
                                if (TagMap.TagT4_T6.Contains(_Node.KaoTag))
                                {
                                    _Node.DescriptionTags = _Node.DescriptionAppend
                                        + (string.IsNullOrEmpty(_Node.DescriptionExtension) ? _Node.DescriptionLiannan : _Node.DescriptionExtension);
                                }
                                else if (_Node.KaoTag == 1)
                                {
                                    // Tag 1 moves the tag text into Append and clears Extension.
                                    _Node.DescriptionAppend = _Node.DescriptionTags;
                                    _Node.DescriptionExtension = String.Empty;
                                }
                                else if (_Node.KaoTag == 3)
                                {
                                    // Tag 3 copies the tag text into Liannan and leaves the other
                                    // descriptions as stored.
                                    _Node.DescriptionLiannan = _Node.DescriptionTags;
                                }
                                else if (_Node.KaoTag == 4)
                                {
                                    // Tag 4 copies the tag text into Liannan and clears Append.
                                    _Node.DescriptionLiannan = _Node.DescriptionTags;
                                    _Node.DescriptionAppend = String.Empty;
                                }
                                else if (_Node.KaoTag == 5)
                                {
                                    // Tag 5 keeps the tag text as the video append. It resets both
                                    // the main and the Liannan video links to zero or null, and
                                    // clears the Liannan description.
                                    _Node.KaoVideoAppend = _Node.DescriptionTags;

                                    _Node.KaoVideoUUID = 0;
                                    _Node.KaoVideoAttachUUID = 0;
                                    _Node.KaoVideoAttachHash = null;
                                    _Node.KaoVideoDownloadUrl = null;
                                    _Node.KaoVideoIsChecked = 0;

                                    _Node.KaoVideoLiannanUUID = 0;
                                    _Node.KaoVideoLiannanAttachUUID = 0;
                                    _Node.KaoVideoLiannanAttachHash = null;
                                    _Node.KaoVideoLiannanDownloadUrl = null;
                                    _Node.KaoVideoLiannanIsChecked = 0;

                                    _Node.DescriptionLiannan = String.Empty;
                                }

                                // Every processed row becomes the head of its own group, whichever
                                // tag branch ran.
                                _Node.GroupUUID = _Node.UUID;
                                _Node.LastUpdateTime = _UpdateTime;
                                
                                guideDal.SetParameter(_UpdateComm, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.SetParameter(_UpdateComm, _Node, _UpdateColumns.ToArray());
                                guideDal.ExecuteNonQuery(_UpdateComm);
                            }
                        }
                    }
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }

        }
        #endregion

        #region 增删改
        /// <summary>
        /// 树右键新增
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aParents"></param>
        /// <param name="aData"></param>        
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey
            , List<long> aParents, MShortGuides aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                // Parent ids here refer to JW_Group rows, not guide entries. One new entry is
                // created for each parent row the query finds.
                SqlColumn[] _ParentSelectColumns = new SqlColumn[]
                {
                    new SqlColumn
                    {
                        ColumnName = JW_Group.UUID ,
                        TableName = JW_Group.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_Group.PlanUUID ,
                        TableName = JW_Group.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_Group.PlanID ,
                        TableName = JW_Group.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_Group.ID ,
                        TableName = JW_Group.TableName,
                    } ,
                };                

                // The progress count follows the parents. Parent ids that match no group row
                // produce no entry.
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), aUuids =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    var comm = _DBHelper.Conn.CreateCommand();

                    string _QueryIndex = _ParentSelectColumns.First().ColumnName;

                    SqlWhere _SelectWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, _QueryIndex, aUuids);

                    DbCommand _SelectComm = DalFactory.EditorDB.Group.GetSelectCommand(
                        _DBHelper.Conn, new List<SqlWhere> { _SelectWhere }, null, null
                        , _ParentSelectColumns);
                                                                                
                    using (DbDataReader _Reader = DalFactory.EditorDB.Group.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                MGroup _Node = new MGroup();

                                BGroup.ReaderToModel(_Reader, _Node, _ParentSelectColumns);

                                // Each parent gets its own copy of aData, so the fields set below
                                // never leak between parents.
                                var _Model = ExtendAdRows.CopyOf(aData);
                                
                                // Only a positive group UUID passes its position and extra info to
                                // the new entry. Otherwise the copy keeps whatever aData carried.
                                if (_Node.UUID > 0)
                                {
                                    _Model.GroupUUID = _Node.UUID;
                                    _Model.GroupID = _Node.ID;
                                    _Model.PlanUUID = _Node.PlanUUID;
                                    _Model.PlanID = _Node.PlanID;
                                }

                                // Each entry gets a fresh id from the grid index. That id is
                                // committed only after the database commit below.
                                _Model.UUID = GuidFactory.GetGuid(aKey);
                                // Tag Add marks it as locally created. Delete and restore rely on
                                // that tag to remove such rows outright.
                                _Model.Tag = ETagType.Add;
                                _Model.TagBak = ETagType.Add;
                                _Model.LastUpdateTime = DateTime.Now;

                                if (ExtendAdRows.Insert(guideDal, _DBHelper.Conn, new List<MShortGuides> { _Model }) < 0) { _TaskResult = false; return; }
                                _GridAgent.Add(Domain.CommEnum.EDataType.ShortGuides, _Node.UUID, _Model.UUID);

                                //树结构的统计信息处理
                                _TreeStatus.Add(Domain.CommEnum.EDataType.ShortGuides, _Node.UUID);

#if SHORTGUIDE_VIDEO
                                // 另一产品的视频导引（Utilities.Option、ESoftName、BDetail）本程序没有，这段不编入
                                #region 导引
                                // Video entries are added only when this option is 2.
                                if (Utilities.Option.ShortguideJudgeVideo == 2)
                                {
                                    if (EditorConfig.Tag == ESoftName.OfficeInnerEditor
                                        && _Node.UUID <= 0)
                                    {
                                        // When the check below is true, this return leaves the
                                        // current batch before the video step, skipping the rest
                                        // of that batch's parents.
                                        if (guideDal.JudgeExistExtra(_DBHelper.Conn)) { return; }
                                    }

                                    ConcurrentDictionary<long, long> _x;
                                    BDetail.AddVideoByKaoDian(aComm, _DBHelper.Conn, out _x, aData);
                                }
                                #endregion
#endif

                            }
                        }
                    }
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                // The grid index and tree status are committed only after the database commit, so
                // neither keeps ids or counts for rows that were rolled back.
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 还原
        /// 只有删除数据才可还原
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectNodeColumns = new SqlColumn[]
                {
                    new SqlColumn
                    {
                        ColumnName = JW_ShortGuides.UUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.GroupUUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.Tag ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                };

                // The parent ids are collected in a concurrent dictionary because batches add to
                // it in parallel. Using the id as both key and value removes duplicates.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUuids =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    var comm = _DBHelper.Conn.CreateCommand();

                    string _QueryIndex = _SelectNodeColumns.First().ColumnName;

                    SqlWhere _SelectWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, _QueryIndex, aUuids);

                    DbCommand _SelectComm = guideDal.GetSelectCommand(
                        _DBHelper.Conn, new List<SqlWhere> { _SelectWhere }
                        , null, null , _SelectNodeColumns);

                    // Two prepared commands serve the two outcomes. The restore command is for
                    // rows kept, and the delete command is for rows removed for good.
                    DbCommand _NoDelete = RestoreCommand(_DBHelper.Conn);

                    DbCommand _Delete = ExtendAdRows.DeleteCommand(guideDal, _DBHelper.Conn);

                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                MShortGuides _Node = new MShortGuides();

                                ReaderToModel(_Reader, _Node, _SelectNodeColumns);

                                // SqlDeleteRestore decides for each row whether restoring means
                                // removing it outright or clearing its deleted state.
                                SqlDeleteRestore(_DBHelper, out DbCommand _UpdateComm
                                    , out bool _Delete_Node, _Node);

                                if (_Delete_Node)//真删
                                {
                                    // The row's id is released in the grid index as well, so the
                                    // index and the table stay in step. The index change is
                                    // committed only after the database commit.
                                    _GridAgent.Delete(Domain.CommEnum.EDataType.ShortGuides, _Node.UUID);

                                    guideDal.SetParameter(_Delete, JW_ShortGuides.UUID, _Node.UUID);
                                    guideDal.ExecuteNonQuery(_Delete);
                                }
                                else
                                {
                                    guideDal.SetParameter(_NoDelete, JW_ShortGuides.UUID, _Node.UUID);
                                    guideDal.ExecuteNonQuery(_NoDelete);
                                }

                                _ParentDic[_Node.GroupUUID] = _Node.GroupUUID;

                                _TreeStatus.Add(Domain.CommEnum.EDataType.ShortGuides, _Node.GroupUUID);
                            }
                        }
                    }
                });

                //写入判重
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

                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 还原-找父结点(减少重复代码)
        /// </summary>
        /// <param name="aUUID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,long aUUID)
        {
            // The caller's connection and factories are used here. The caller owns the
            // transaction, commit and rollback, and this method only reports false on cancel or
            // error.
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectNodeColumns = new SqlColumn[]
                {
                    new SqlColumn
                    {
                        ColumnName = JW_ShortGuides.UUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.GroupUUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.Tag ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                };

                //写入判重
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // This selects the children of aUUID by ParentUUID, not the node itself.
                SqlWhere _SelectWhere = guideDal.GetWhereEqual(ESqlConnectionSign.OR
                    , JW_ShortGuides.GroupUUID, aUUID);
                _Wheres.Add(_SelectWhere);

                DbCommand _SelectComm = guideDal.GetSelectCommand(
                    aConn, _Wheres, null, null, _SelectNodeColumns);

                DbCommand _NoDelete = RestoreCommand(aConn);

                DbCommand _Delete = ExtendAdRows.DeleteCommand(guideDal, aConn);

                using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }

                            MShortGuides _Node = new MShortGuides();

                            ReaderToModel(_Reader, _Node, _SelectNodeColumns);

                            // Rows tagged 添加 were created locally, so restoring them means
                            // removing them. All other rows go through the restore command.
                            if (_Node.Tag == ETagType.Add)//真删
                            {
                                aGridAgent.Delete(Domain.CommEnum.EDataType.ShortGuides, _Node.UUID);

                                guideDal.SetParameter(_Delete, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.ExecuteNonQuery(_Delete);
                            }
                            else
                            {
                                guideDal.SetParameter(_NoDelete, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.ExecuteNonQuery(_NoDelete);
                            }
                            
                            // The children's GroupUUID values are collected, without duplicates,
                            // for the duplicate check after the loop.
                            _ParentDic[_Node.GroupUUID] = _Node.GroupUUID;

                            aTreeStatus.Add(Domain.CommEnum.EDataType.ShortGuides, _Node.GroupUUID);
                        }
                    }
                }

                //写入判重
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception e)
            {
                // An exception is logged and reported as false with no rollback. The caller's
                // transaction decides what happens to the rows already written.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 真删
        /// </summary>
        /// <param name="aSelectUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn
                    {
                        ColumnName = JW_ShortGuides.UUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.GroupUUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.Tag ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                };

                // The soft-delete update writes only these columns, taking their values from the
                // node.
                string[] _UpdateColumns = new string[]
                {
                    JW_ShortGuides.GroupUUID,
                    JW_ShortGuides.Tag,
                    JW_ShortGuides.LastUpdateTime,
                };

                //写入判重
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUuids =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    var comm = _DBHelper.Conn.CreateCommand();

                    string _QueryIndex = _SelectColumns.First().ColumnName;

                    SqlWhere _SelectWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, _QueryIndex, aUuids);

                    DbCommand _SelectComm = guideDal.GetSelectCommand(
                        _DBHelper.Conn, new List<SqlWhere> { _SelectWhere }, null, null
                        , _SelectColumns);

                    DbCommand _NoDelete = ExtendAdRows.UpdateCommand(guideDal, _DBHelper.Conn, _UpdateColumns);

                    DbCommand _Delete = ExtendAdRows.DeleteCommand(guideDal, _DBHelper.Conn);

                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                MShortGuides _Node = new MShortGuides();

                                ReaderToModel(_Reader, _Node, _SelectColumns.ToArray());

                                #region 真删
                                // The same decision helper as Restore picks a hard delete or a
                                // soft delete for each row.
                                SqlDeleteRestore(_DBHelper, out DbCommand _UpdateComm
                                    , out bool _Delete_Node, _Node);

                                if (_Delete_Node)//真删
                                {
                                    _GridAgent.Delete(Domain.CommEnum.EDataType.ShortGuides, _Node.UUID);

                                    guideDal.SetParameter(_Delete, JW_ShortGuides.UUID, _Node.UUID);
                                    guideDal.ExecuteNonQuery(_Delete);
                                }
                                else
                                {
                                    // Rows kept for a soft delete get Tag 删除 and the current time
                                    // before their update is sent.
                                    _Node.Tag = ETagType.Delete;
                                    _Node.LastUpdateTime = DateTime.Now;
                                    
                                    guideDal.SetParameter(_NoDelete, JW_ShortGuides.UUID, _Node.UUID);
                                    guideDal.SetParameter(_NoDelete, _Node, _UpdateColumns);
                                    guideDal.ExecuteNonQuery(_NoDelete);
                                }
                                #endregion

                                // The group of each deleted row is collected for the single
                                // duplicate check after the loop.
                                _ParentDic[_Node.GroupUUID] = _Node.GroupUUID;

                                _TreeStatus.Add(Domain.CommEnum.EDataType.ShortGuides, _Node.GroupUUID);
                            }
                        }
                    }
                });

                //写入判重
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

                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 删除-找父结点
        /// </summary>
        /// <param name="aUUID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ParentDelete(TaskCommand aComm,
            DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Like ParentRestore, this works inside the caller's transaction and connection and
            // never commits or rolls back itself.
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn
                    {
                        ColumnName = JW_ShortGuides.UUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.GroupUUID ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                    new SqlColumn
                    {
                        ColumnName=JW_ShortGuides.Tag ,
                        TableName = JW_ShortGuides.TableName,
                    } ,
                };

                string[] _UpdateColumns = new string[]
                {
                    JW_ShortGuides.GroupUUID,
                    JW_ShortGuides.Tag,
                    JW_ShortGuides.LastUpdateTime,
                };

                //写入判重
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #region 
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // The rows handled are the direct children of aUUID, matched by ParentUUID.
                SqlWhere _SelectWhere = guideDal.GetWhereEqual(ESqlConnectionSign.OR
                    , JW_ShortGuides.GroupUUID, aUUID);
                _Wheres.Add(_SelectWhere);

                DbCommand _SelectComm = guideDal.GetSelectCommand(
                    aConn, _Wheres, null, null, _SelectColumns);

                DbCommand _NoDelete = ExtendAdRows.UpdateCommand(guideDal, aConn, _UpdateColumns);

                DbCommand _Delete = ExtendAdRows.DeleteCommand(guideDal, aConn);

                using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }

                            MShortGuides _Node = new MShortGuides();

                            ReaderToModel(_Reader, _Node, _SelectColumns.ToArray());

                            #region 真删
                            // Rows tagged 添加 never existed outside this database, so they are
                            // removed along with their grid id. Other rows are only marked 删除.
                            if (_Node.Tag == ETagType.Add)//真删
                            {
                                aGridAgent.Delete(Domain.CommEnum.EDataType.ShortGuides, _Node.UUID);

                                guideDal.SetParameter(_Delete, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.ExecuteNonQuery(_Delete);
                            }
                            else
                            {
                                _Node.Tag = ETagType.Delete;
                                _Node.LastUpdateTime = DateTime.Now;
                                
                                guideDal.SetParameter(_NoDelete, JW_ShortGuides.UUID, _Node.UUID);
                                guideDal.SetParameter(_NoDelete, _Node, _UpdateColumns);
                                guideDal.ExecuteNonQuery(_NoDelete);
                            }
                            #endregion

                            _ParentDic[_Node.GroupUUID] = _Node.GroupUUID;

                            aTreeStatus.Add(Domain.CommEnum.EDataType.ShortGuides, _Node.GroupUUID);
                        }
                    }
                }
                #endregion
                //写入判重
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // The duplicate check runs on the distinct child groups, and only when
                    // checking is on and at least one child was found.
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                //写入判重
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }
        #endregion
    }
}
