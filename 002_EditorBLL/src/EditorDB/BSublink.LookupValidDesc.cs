/*
 * Reads sublink rows, alone or joined with their PName, PPause, GName, GPause and report figures,
 * and provides validation, repeat-tag upkeep, default-tag updates and bulk edits of Desc and
 * DescUrl. Most methods go through the shared sublinkDal to build commands and read results, and
 * most catch every exception, log it through ServiceLocator, and return null, false or an empty
 * list instead of throwing. The two bulk edits open a DBHelper transaction, split the selected
 * UUIDs into chunks sized by EditorConfig.TaskCount, and update the chunks in parallel on the same
 * connection. They then commit or roll back as one unit and always release the writer.
 * UpdateRepeat must run before a row is written so that the Repeat column matches the new Desc,
 * and RepeatValid runs only after every chunk has been updated.
 */
using System;
using System.Collections.Generic;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using Bootstrap2;
using Editor.Domain.Helper;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    ///     创意组
    /// </summary>
    public partial class BSublink
    {
        /// <summary>
        /// 获取完整列表
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aWheres"></param>
        /// <param name="aRecordReportFilter"></param>
        /// <param name="aSorts"></param>
        /// <param name="aGroups"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static List<MSublink> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Builds the full select, which is limited to the filter's StartDate, EndDate and
            // DeviceType. Each row is mapped through ReaderToModel for the requested aColumns,
            // then the extra joined columns are filled in by name. Any exception, including a null
            // aRecordReportFilter, is logged and gives null, so callers must tell null (failure)
            // apart from an empty list (no rows).
            try
            {
                var result = new List<MSublink>();
                var dh = new DBHelper(aKey);
                var cmd = sublinkDal.GetSelectFullCommand(dh.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                // The reader is disposed by the using block; a null reader is treated as no rows
                // and gives an empty list.
                using (var myReader = sublinkDal.ExecuteReader(cmd))
                {
                    if (myReader != null)
                    {
                        while (myReader.Read())
                        {
                            var aItem = new MSublink();
                            ReaderToModel(myReader, aItem, aColumns);
                            object columnValue;
                            // The joined columns are read on every row whatever aColumns holds.
                            // Each can be DBNull, and then the model keeps its default value for
                            // that field.
                            columnValue = myReader[DBName.FN_PName];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.PName = columnValue.ToString();
                            }
                            columnValue = myReader[DBName.FN_PPause];
                            if (columnValue != DBNull.Value)
                            {
                                // The stored value goes through short and then int before the cast
                                // to EPause, so a stored 1 becomes (EPause)1.
                                aItem.PPause = (EPause)(int)MyConvert.ToShort(columnValue);
                            }
                            columnValue = myReader[DBName.FN_GName];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.GName = columnValue.ToString();
                            }
                            columnValue = myReader[DBName.FN_GPause];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.GPause = (EPause)(int)MyConvert.ToShort(columnValue);
                            }
                            columnValue = myReader[DBName.FN_RCtr];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.RCtr = MyConvert.ToDouble(columnValue);
                            }
                            columnValue = myReader[DBName.FN_RImpression];
                            if (columnValue != DBNull.Value)
                            {
                                // This is a direct unboxing cast, so the provider must return an
                                // Int64. Any other numeric type throws InvalidCastException, and
                                // the whole call then returns null.
                                aItem.RImpression = (long)columnValue;
                            }
                            columnValue = myReader[DBName.FN_RClick];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.RClick = (long)columnValue;
                            }
                            columnValue = myReader[DBName.FN_RCpc];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.RCpc = MyConvert.ToDouble(columnValue);
                            }
                            columnValue = myReader[DBName.FN_RCost];
                            if (columnValue != DBNull.Value)
                            {
                                aItem.RCost = MyConvert.ToDouble(columnValue);
                            }

                            // Runs after every field, report figures included, has been set, so
                            // the view values are derived from the complete row.
                            aItem.SetViewValue();
                            result.Add(aItem);
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Failure gives null, not an empty list.
                return null;
            }
        }

        /// <summary>
        /// 按UUID获取完整列表
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aUUIDs"></param>
        /// <param name="aRecordReportFilter"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static List<MSublink> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                // A null or empty UUID list gives an empty list without touching the database.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MSublink>();
                }

                List<SqlWhere> wheres = new List<SqlWhere>();
                // One UUID uses an equality filter and several use a contain filter. For example,
                // [42] filters UUID = 42, while [1, 2, 3] filters on UUID contained in those three
                // values.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere where = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs[0]);
                    wheres.Add(where);
                }
                else
                {
                    SqlWhere where = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
                    wheres.Add(where);
                }
                // Passes no sort and no grouping, so row order is whatever the full command
                // yields.
                return GetListFull(aKey, wheres, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取DataReader
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aWheres"></param>
        /// <param name="aSorts"></param>
        /// <param name="aGroups"></param>
        /// <param name="aCallback"></param>
        /// <param name="aColumns"></param>
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // Builds the plain select and hands it to the command overload, which drives
            // aCallback. On an exception nothing is returned, so the callback may never be called
            // and the caller sees only the log entry.
            try
            {
                var dh = new DBHelper(aKey);
                GetDataReader(sublinkDal.GetSelectCommand(dh.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same as GetDataReader, except that the command comes from GetSelectUnionCommand.
        /// </summary>
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                var dh = new DBHelper(aKey);
                GetDataReader(sublinkDal.GetSelectUnionCommand(dh.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same flow, but with the full command limited by the report filter's dates and device
        /// type. A null filter throws inside the try and is only logged.
        /// </summary>
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                var dh = new DBHelper(aKey);
                GetDataReader(sublinkDal.GetSelectFullCommand(dh.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aUUID"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static MSublink GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            // Opens a DBHelper for aKey and looks the row up through the connection overload; any
            // failure gives null.
            try
            {
                var dh = new DBHelper(aKey);
                return GetByIndex(dh.Conn, aUUID, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取一个
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aPlanUuid"></param>
        /// <param name="aGroupUuid"></param>
        /// <param name="aRepeat"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static MSublink GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            // The outer try covers building the DBHelper and the inner try covers the query, so a
            // failure at either stage is logged and gives null.
            try
            {
                DBHelper dh = new DBHelper(aKey);
                try
                {
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // Three equality filters joined by And: Repeat equals aRepeat, the column
                    // named by string table entry 19130 equals aPlanUuid, and GroupUUID equals
                    // aGroupUuid.
                    SqlWhere where = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.Repeat, aRepeat);
                    wheres.Add(where);
                    SqlWhere where1 = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19130), aPlanUuid);
                    wheres.Add(where1);
                    SqlWhere where2 = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aGroupUuid);
                    wheres.Add(where2);
                    List<SqlColumn> columns = new List<SqlColumn>();
                    // Each requested column name becomes a SqlColumn bound to the sublink table;
                    // when aColumns is empty, an empty column array is passed on.
                    foreach (string c in aColumns)
                    {
                        columns.Add(new SqlColumn
                        {
                            ColumnName = c,
                            TableName = JW_Sublink.TableName
                        });
                    }
                    List<MSublink> result = new List<MSublink>();
                    DbCommand complexCmd = sublinkDal.GetSelectCommand(dh.Conn, wheres, null, null, columns.ToArray());
                    using (var myReader = sublinkDal.ExecuteReader(complexCmd))
                    {
                        if (myReader != null)
                        {
                            while (myReader.Read())
                            {
                                MSublink aItem = new MSublink();
                                ReaderToModel(myReader, aItem, columns.ToArray());
                                result.Add(aItem);
                                // Only the first row read is mapped. No sort is given, so when
                                // several rows match, which one is returned depends on the order
                                // the database yields them in.
                                break;
                            }
                        }
                    }
                    // No matching row gives null.
                    if (result.Count != 0)
                    {
                        return result[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取对象，映射模板通过ID查找
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static CommonSublinkModel GetListByID(long accountID, long ID)
        {
            // An ID of 0 returns an empty model rather than null, so callers can tell "no ID
            // given" apart from "not found" or failure, which give null.
            try
            {
                if (ID == 0)
                {
                    return new CommonSublinkModel();
                }
                // The key is built from the account ID as an EditorDB key, so the lookup runs
                // against that account's database.
                DBKey aKey = new DBKey();
                aKey.DBType = EDBType.EditorDB;
                aKey.Key = accountID.ToString();
                var result = new List<CommonSublinkModel>();
                var wheres = new List<SqlWhere>();
                var where = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.ID, ID);
                wheres.Add(where);
                // Uses only an equality filter on the ID and passes null for the remaining
                // arguments.
                List<MSublink> list = BSublink.GetList(aKey, wheres, null, null, null);
                // Only the first row is used: its ID becomes SublinkID and its Desc becomes
                // Description.
                if (list != null && list.Count > 0)
                {
                    CommonSublinkModel common = new CommonSublinkModel();
                    common.SublinkID = list[0].ID;
                    common.Description = list[0].Desc;
                    result.Add(common);
                }
                else
                {
                    return null;
                }
                return result[0];
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #region 默认值


        /// <summary>
        /// 新增时需要默认值逻辑
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSource"></param>
        public static void SetAddDefault(DBKey aKey, MSublink aSource)
        {
            // A null source is ignored; otherwise the defaults come from SetAddDefaultBase, and
            // any exception there is only logged.
            try
            {
                if (aSource != null)
                {
                    SetAddDefaultBase(aKey, aSource);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region 重复值计算

        /// <summary>
        /// 更新行数据时，是否更新重复值
        /// </summary>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static bool NeedRepeat(List<string> aColumns)
        {
            // The result is true only when Desc is among the updated columns, because Repeat is
            // derived from Desc in UpdateRepeat. For example, [DescUrl] gives false and [DescUrl,
            // Desc] gives true; a null or empty list gives false.
            try
            {
                if (aColumns == null || aColumns.Count == 0)
                {
                    return false;
                }
                if (aColumns.Contains(JW_Sublink.Desc))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // On an exception it answers true, so the repeat value is recomputed rather than
                // left out of date.
                return true;
            }
        }

        /// <summary>
        /// 更新重复值
        /// </summary>
        /// <param name="aSource"></param>
        public static void UpdateRepeat(MSublink aSource)
        {
            // Changes only the in-memory model. The caller must write the Repeat column, as
            // EditDesc does by listing it among its update columns.
            try
            {
                if (aSource != null)
                {
                    aSource.Repeat = MyTools.GetRepeatTag(aSource.Desc);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region 验证规则

        /// <summary>
        /// Returns only failed checks, so an empty list means the item passed or was not checked.
        /// Checks are skipped when IgnoreValidate is 1, or when the item is null or tagged Delete.
        /// </summary>
        public static List<ValidResult> ToValid(DBKey aKey, MSublink aItem, List<string> aColumns, bool aValidAll)
        {
            List<ValidResult> ValidationResultList = new List<ValidResult>();
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ValidationResultList;
                }
                if (aItem == null || aItem.Tag == ETagType.Delete)
                {
                    return ValidationResultList;
                }

                // With no columns given, both Desc and DescUrl are checked.
                if (aColumns == null || aColumns.Count == 0)
                {
                    aColumns = new List<string>()
                    {
                        JW_Sublink.Desc,
                        JW_Sublink.DescUrl,
                    };
                }
				
                bool needBreak = false;
                // Each column is checked on its own parallel iteration. Desc is checked against
                // the item's DeviceType, and DescUrl against aKey. A column name not handled by
                // the switch leaves _Result null and adds nothing.
                Parallel.ForEach(aColumns, c =>
                {
                    ValidResult _Result = null;
                    switch (c)
                    {
                        case JW_Sublink.Desc:
                            _Result = SublinkDescValidate.Validate(aItem.DeviceType, aItem.Desc);
                            break;
                        case JW_Sublink.DescUrl:
                            _Result = SublinkDescUrlValidate.Validate(aKey, aItem.DescUrl);
                            break;
                    }
                    // ValidationResultList is a plain List appended to from parallel iterations,
                    // so every add holds its lock; only failed checks are kept.
                    if (_Result != null && _Result.IsError)
                    {
                        lock (ValidationResultList)
                        {
                            ValidationResultList.Add(_Result);
                        }
                    }
                    // With aValidAll false, an iteration that finds an error already recorded
                    // returns early. This ends only that iteration, and checks already running
                    // still finish, so more than one error can come back.
                    if (!aValidAll && ValidationResultList.Count > 0)
                    {
                        needBreak = true;
                        return;
                    }
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // Reached after an exception too, returning whatever errors were recorded before it.
            return ValidationResultList;
        }

        /// <summary>
        /// 创意描述名称重复验证
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // Skipped entirely when IgnoreValidate is 1 or no parent UUIDs are given.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }
                // The parent UUIDs are split into chunks sized by EditorConfig.TaskCount. Each
                // chunk is passed to SublinkDescNameValidate.RepeatVaild in parallel, and all
                // chunks share aConn.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParentUuids, EditorConfig.TaskCount), (uu) =>
                {
                    SublinkDescNameValidate.RepeatVaild(aConn, uu);
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 创意描述名称编辑验证
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // Follows the same guards as RepeatValid: no work when IgnoreValidate is 1 or the
                // list is null or empty.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }
                // Each parent UUID is loaded with GetByIndex on the shared connection, one
                // parallel iteration per UUID.
                Parallel.ForEach(aParentUuids, (c) =>
                {
                    MSublink aSource = GetByIndex(aConn, c);
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region 默认值标识

        /// <summary>
        /// 更新默认值标识
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndexs"></param>
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            try
            {
                // A null or empty index list means there is nothing to retag.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return;
                }
                // Each chunk loads its full rows, finds which of those UUIDs also have a row
                // tagged Delete, and retags them. For example, for a chunk [5, 6] where 5 has a
                // Delete-tagged row, 5 gets DefTag Cover and 6 gets New.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount), (tt) =>
                {
                    List<MSublink> updatelist = GetListFull(aConn, tt);
                    List<long> uuids = new List<long>();
                    // A chunk that loads no rows is skipped without affecting the other chunks.
                    if (updatelist == null || updatelist.Count == 0)
                    {
                        return;
                    }
                    foreach (var u in updatelist)
                    {
                        // Null entries are left out of the UUID list used in the Delete lookup.
                        if (u == null)
                        {
                            continue;
                        }
                        uuids.Add(u.UUID);
                    }
                    var totalwheres = new List<SqlWhere>();
                    // Both filters are joined by And, so only rows that are tagged Delete and
                    // belong to this chunk's UUIDs are found.
                    var totalwhere1 = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.Tag, (int)ETagType.Delete);
                    var totalwhere2 = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, uuids);
                    totalwheres.Add(totalwhere1);
                    totalwheres.Add(totalwhere2);

                    List<MSublink> deflist = GetList(aConn, totalwheres, null, null, null);
                    // The UUIDs that have a Delete-tagged row are kept in a set, so checking each
                    // loaded row is a constant-time lookup.
                    HashSet<long> hs = new HashSet<long>();
                    foreach (var d in deflist)
                    {
                        if (d == null)
                        {
                            continue;
                        }
                        hs.Add(d.UUID);
                    }
                    foreach (var u in updatelist)
                    {
                        if (hs.Contains(u.UUID))
                        {
                            u.DefTag = (long)EUserDefTag.Cover;
                        }
                        else
                        {
                            u.DefTag = (long)EUserDefTag.New;
                        }
                    }
                    // Writes the new DefTag values through the list overload on the same
                    // connection.
                    UpdateDefaultTag(aConn, updatelist);
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 编辑描述名
        /// <summary>
        /// 编辑描述名
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditDesc(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // The transaction begins before the try, so the finally that releases the writer
            // covers every exit, including the early cancel return.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // The tree edit status is committed only after the database commit succeeds, so a
            // rollback leaves it uncommitted.
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // These are the columns each chunk loads before the rows are edited.
                var _SelectColumns = new SqlColumn[]
                    {
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.UUID,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.GroupUUID,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.ID,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.LastUpdateTime,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.Tag,
                            TableName=JW_Sublink.TableName
                        }
                    };

                // These are the columns written back. Repeat is included because UpdateRepeat
                // recomputes it from the new Desc, and DefTag because every edited row gets New.
                var _UpdateColumns = new string[]
                    {
                        JW_Sublink.Desc,
                        JW_Sublink.GroupUUID,
                        JW_Sublink.Repeat,
                        JW_Sublink.LastUpdateTime,
                        JW_Sublink.Tag,
                        JW_Sublink.DefTag
                    };

                // Holds the distinct GroupUUIDs of the touched rows, used as a set with key equal
                // to value. It is a concurrent dictionary because the chunks add to it in
                // parallel.
                var _ParentDic = new ConcurrentDictionary<long, long>();
                #region 逻辑开始
                var _UpdateTime = DateTime.Now;
                // The total count is the number of selected UUIDs, used together with the shared
                // counter to report progress.
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                #region 修改状态操作

                // Chunks run in parallel on one connection inside the single transaction. Once any
                // chunk sets _TaskResult false, chunks that start afterwards return at once.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (u) =>
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    var result = 0;
                    var innerList = GetListFull(_DBHelper.Conn, u, _SelectColumns);
                    // A chunk that loads no rows marks the whole edit as failed, which later
                    // causes a rollback.
                    if (innerList == null || innerList.Count == 0)
                    {
                        _TaskResult = false;
                        return;
                    }

                    foreach (var g in innerList)
                    {
                        string beforeRepeat = g.Repeat;

                        // A local-ID row is changed only when its Tag is Update or Add and its
                        // DefTag is Default. Any other local-ID row is left as it is, but its
                        // GroupUUID is still recorded for the repeat check.
                        if (EditorUtils.IsLocalId(g.ID))//规则,对应AName_DName
                        {
                            if ((g.Tag == ETagType.Update || g.Tag == ETagType.Add) && g.DefTag == (long)EUserDefTag.Default)
                            {
                                //这边为了界面显示设置为修改（ETagType.Update），不是真正的插入数据库
                                g.Tag = ETagType.Update;
                                g.DefTag = (long)EUserDefTag.New;
                                g.Desc = aData;
                                // The repeat value is recomputed from the new Desc before the
                                // write, so the stored Repeat matches it.
                                UpdateRepeat(g);
                                result = UpdateByColumns(_DBHelper.Conn, g, _UpdateColumns);
                                // BOption.SetSubLocalId runs only when the current product type
                                // has a SublinkDName default value.
                                if (DefaultValueTypeHelper.CurrentProductTypeValueKeyHasThisDefValue(new List<EDefaultValueType> { EDefaultValueType.SublinkDName }))
                                {
                                    BOption.SetSubLocalId(g.UUID);
                                }
                            }
                        }
                        else
                        {
                            // Only the first edit of a non-local row marks it Update, stamps the
                            // time and sets UpdateTag to Redundancy. A row already marked
                            // Redundancy keeps its Tag and time, while its Desc, Repeat and DefTag
                            // still change.
                            if (g.UpdateTag != (long)ERetUpdateTag.Redundancy)
                            {
                                g.Tag = ETagType.Update;
                                g.LastUpdateTime = DateTime.Now;
                                g.UpdateTag = (long)ERetUpdateTag.Redundancy;
                            }
                            g.DefTag = (long)EUserDefTag.New;
                            g.Desc = aData;
                            UpdateRepeat(g);
                            result = UpdateByColumns(_DBHelper.Conn, g, _UpdateColumns);
                        }

                        _ParentDic.TryAdd(g.GroupUUID, g.GroupUUID);
                    }
                    // result holds the count from the most recent update in this chunk. If no row
                    // was written, it stays 0 and the whole edit is marked failed.
                    if (result <= 0)
                    {
                        _TaskResult = false;
                        return;
                    }
                    // Progress goes through ModifyCountPlus, with the shared counter and the
                    // last-report time passed by ref.
                    ModifyCountPlus(aComm, ref _TaskCurrentCount, _TaskTotalCount, ref _UpdateTime);
                });

                #endregion

                // Name-repeat validation runs once over all touched groups after every chunk is
                // done, inside the same transaction. It is skipped when IgnoreRepeatCheck is set.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                #endregion
                // A cancel during the run or any failed chunk rolls back every chunk's updates
                // together.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception rolls back the whole transaction and gives false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Always runs, so the writer taken by the DBHelper is released whether the edit
                // committed, rolled back or returned early.
                _DBHelper.ReleaseWriter();
            }
        }

        public static bool EditDescUrl(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // Uses the same transaction, chunking and commit pattern as EditDesc, but writes
            // DescUrl and runs no repeat validation afterwards.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                var _SelectColumns = new SqlColumn[]
                    {
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.UUID,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.GroupUUID,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.ID,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.LastUpdateTime,
                            TableName=JW_Sublink.TableName
                        },
                        new SqlColumn
                        {
                            ColumnName=JW_Sublink.Tag,
                            TableName=JW_Sublink.TableName
                        }
                    };

                // These are the columns written back; Repeat is not among them.
                var _UpdateColumns = new string[]
                    {
                        JW_Sublink.DescUrl,
                        JW_Sublink.GroupUUID,
                        JW_Sublink.LastUpdateTime,
                        JW_Sublink.Tag,
                        JW_Sublink.DefTag
                    };

                string ValidColumn = JW_Sublink.DescUrl;
                // aData is checked once before any row is touched.
                var validResult = SublinkDescUrlValidate.Validate(aKey, aData);
                LocalStatusModel errorModel = null;
                if (validResult.IsError)
                {
                    errorModel = new LocalStatusModel();
                    errorModel.ColumnName = ValidColumn;
                    errorModel.ErrorCode = validResult.ErrorCode;
                }

                #region 逻辑开始
                var _UpdateTime = DateTime.Now;
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                #region 修改状态操作

                // Chunks run in parallel on the shared connection, and a failed chunk stops chunks
                // that start later.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (u) =>
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    var result = 0;
                    var innerList = GetListFull(_DBHelper.Conn, u, _SelectColumns);
                    // A chunk that loads no rows fails the whole edit, which ends in a rollback.
                    if (innerList == null || innerList.Count == 0)
                    {
                        _TaskResult = false;
                        return;
                    }

                    foreach (var g in innerList)
                    {

                        // Unlike EditDesc, local-ID rows are not filtered by Tag or DefTag here;
                        // every loaded row is written. Only non-local rows get the Update tag, the
                        // time stamp and the Redundancy marking on their first edit.
                        if (!EditorUtils.IsLocalId(g.ID))
                        {
                            if (g.UpdateTag != (long)ERetUpdateTag.Redundancy)
                            {
                                g.Tag = ETagType.Update;
                                g.LastUpdateTime = DateTime.Now;
                                g.UpdateTag = (long)ERetUpdateTag.Redundancy;
                            }
                        }
                        // The new URL goes into DescUrl, the column the update list writes.
                        g.DefTag = (long)EUserDefTag.New;
                        g.DescUrl = aData;
                        UpdateRepeat(g);
                        result = UpdateByColumns(_DBHelper.Conn, g, _UpdateColumns);
                    }
                    // As in EditDesc, only the last write's count is checked, and a 0 marks the
                    // whole edit failed.
                    if (result <= 0)
                    {
                        _TaskResult = false;
                        return;
                    }
                    // Progress is reported after each successful chunk.
                    ModifyCountPlus(aComm, ref _TaskCurrentCount, _TaskTotalCount, ref _UpdateTime);
                });

                #endregion
                #endregion
                // A cancel or any failed chunk rolls back every write made by this call.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception rolls back the transaction and gives false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
