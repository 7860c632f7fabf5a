/*
 * Stores and converts short sublink records. Single-row lookups work either by key or by plan,
 * group and repeat mark. Other methods set defaults on new records, validate a record, and run
 * conflict and default-tag passes in parallel over lists of ids. Records are mapped both ways
 * between a list of text/url pairs and a flat record with ten numbered Text/Url fields. Each
 * public method catches its own exceptions, logs them through the service locator's logger and
 * returns null, an empty list or nothing. Validation and conflict passes do nothing while
 * EditorConfig.IgnoreValidate is 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using System.Data.Common;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Enum;
using Editor.BLL.Validate;
using CsvHelper;
using System.Threading.Tasks;
using System.Data;
using Editor.Domain.Common;
using Editor.Domain.Error;
using Editor.Domain.Config;
using System.Runtime.CompilerServices;
using Editor.Domain.CommEnum;
using Pro.QH360API.Model.Request.FengWuRequest;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 短链外链管理
    /// </summary>
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 通过索引查找对象
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aUUID"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPCShortSublinks GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            // Any failure, whether building the helper or running the lookup, is logged and
            // becomes a null result, so a null return can mean either no match or an error.
            try
            {
                // The helper built from the key supplies the open connection that the
                // connection-based overload queries with.
                DBHelper OprHelper = new DBHelper(aKey);
                return GetByIndex(OprHelper.Conn, aUUID, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// 根据创意组、计划和重复标记查询对象
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aPlanUuid">计划索引[与BPlan.TPlan.UUID关联]</param>
        /// <param name="aGroupUuid">创意组索引[与BPlan.TMCreatives.UUID关联]</param>
        /// <param name="aRepeat">重复标记</param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        /// <value>MPCShortSublinks</value>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPCShortSublinks GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            // Both the outer and the inner catch log the exception and return null, so a failure
            // creating the helper and a failure while querying look the same to the caller.
            try
            {
                DBHelper OprHelper = new DBHelper(aKey);
                try
                {
                    // Three equality conditions joined with And, on the repeat mark, the plan id
                    // and the group id, so a row matches only when all three agree with the
                    // arguments.
                    List<SqlWhere> OprWheres = new List<SqlWhere>();
                    SqlWhere OprWhere1 = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(102716), aRepeat);
                    OprWheres.Add(OprWhere1);
                    SqlWhere OprWhere2 = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19130), aPlanUuid);
                    OprWheres.Add(OprWhere2);
                    SqlWhere OprWhere3 = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19108), aGroupUuid);
                    OprWheres.Add(OprWhere3);
                    List<SqlColumn> OprColumns = new List<SqlColumn>();
                    // Each requested column name is qualified with this table's name; the same
                    // array is later handed to ReaderToModel so the model is filled from the
                    // columns that were selected.
                    foreach (string OprField in aColumns) { OprColumns.Add(new SqlColumn { ColumnName = OprField, TableName = JW_PCShortSublinks.TableName }); }
                    List<MPCShortSublinks> OprReturns = new List<MPCShortSublinks>();
                    DbCommand OprCmd = dal.GetSelectCommand(OprHelper.Conn, OprWheres, null, null, OprColumns.ToArray());
                    using (DbDataReader OprReader = dal.ExecuteReader(OprCmd))
                    {
                        // A null reader is treated like an empty result and falls through to the
                        // null return below.
                        if (OprReader == null)
                        {
                        }
                        else
                        {
                            // The break after the first row means at most one model is built even
                            // if several rows match; the one kept is simply the first row the
                            // reader yields.
                            while (OprReader.Read())
                            {
                                MPCShortSublinks OprModel = new MPCShortSublinks();
                                ReaderToModel(OprReader, OprModel, OprColumns.ToArray());
                                OprReturns.Add(OprModel);
                                break;
                            }
                        }
                    }
                    // No rows read gives null; otherwise the single collected model is returned.
                    if (OprReturns.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return OprReturns[0];
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// 新增短链外链管理
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MPCShortSublinks aSource)
        {
            try
            {
                // A null source is a no-op, not an error.
                if (aSource == null)
                {
                    return;
                }
                // Defaults are applied by SetAddDefaultBase; if it throws, the exception is only
                // logged, so the caller continues with whatever fields were set before the
                // failure.
                SetAddDefaultBase(aKey, aSource);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }



        /// <summary>
        /// 检测更新列是否需要更新此对象的重复标记
        /// </summary>
        /// <param name="aColumns">列名称</param>
        /// <returns>true:需要更新重复标记</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            // This record type reports no column as affecting its repeat mark, whatever list is
            // passed, including null or empty.
            return false;
        }
        /// <summary>
        /// 更新对象的重复标记
        /// </summary>
        /// <param name="aSource"></param>
        /// <value>void</value>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MPCShortSublinks aSource)
        {
        }



        /// <summary>
        /// 检测校验对象
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aItem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MPCShortSublinks aItem)
        {
            // The result list is created before the try so the method returns a list even when
            // validation throws; in that case it is empty.
            List<ValidResult> OprReturns = new List<ValidResult>();
            try
            {
                // With the global ignore switch set to 1, every item passes with no results.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return OprReturns;
                }
                // Null items and items tagged for deletion are not validated and produce no
                // results.
                if (aItem == null || aItem.Tag == ETagType.Delete)
                {
                    return OprReturns;
                }
                // The validator yields at most one result; only a non-null result flagged as an
                // error is kept, stamped with the item's UUID and a fixed column label from the
                // string table.
                ValidResult OprResult = PCShortSublinksValidate.Validate(aKey, aItem);
                if (OprResult != null && OprResult.IsError)
                {
                    OprResult.UUID = aItem.UUID;
                    OprResult.ColumnName = StringTable.StringTable.GetString(25334);
                    lock (OprReturns)
                    {
                        OprReturns.Add(OprResult);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return OprReturns;
        }
        /// <summary>
        /// 重复验证
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {
        }
        /// <summary>
        /// 冲突验证
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            // The closure carries the shared connection; each parent id is handed to
            // ClearConflicts on its own parallel iteration, all using this same aConn.
            ConflictClearClosure OprClosure = new ConflictClearClosure();
            OprClosure.aConn = aConn;
            try
            {
                // The ignore switch and the null or empty id list both return before any parallel
                // work starts.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }


                //拆分联接，多任务处理
                Parallel.ForEach<long>(aParentUuids, OprClosure.ClearConflicts);
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the parallel loop reach here wrapped in an
                // AggregateException after the loop stops, and are logged once; ids already
                // handled by then keep their effects.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 默认标识更新
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndexs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            // The closure receives the connection and the full index list; the work itself is done
            // per chunk by ResetDefaultTags.
            DefaultTagClosure OprClosure = new DefaultTagClosure();
            OprClosure.aConn = aConn;
            OprClosure.aIndexs = aIndexs;
            try
            {
                // Null or empty index lists do nothing.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return;
                }
                // The ids are split into sublists by SplitCollectionsByPer using
                // EditorConfig.TaskCount, and each sublist is processed by ResetDefaultTags in a
                // parallel iteration sharing aConn.
                Parallel.ForEach<List<long>>(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount), OprClosure.ResetDefaultTags);
            }
            catch (Exception ex)
            {
                // As with the conflict pass, a failure in any chunk is logged here, and chunks
                // that already finished are not undone.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }



        /// <summary>
        /// 将API的Model类型转换为DB的Model类型
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPCShortSublinks ConvertToDBModel(List<Pro.QH360API.Model.Request.FengWuRequest.SublinksType> aValue)
        {
            try
            {
                // A null or empty list yields a fresh record with none of the Text/Url fields
                // assigned here, left at the model's own defaults.
                MPCShortSublinks OprDbModel = new MPCShortSublinks();
                if (aValue != null && aValue.Count > 0)
                {
                    // Mapping is positional: element i fills Text(i+1) and Url(i+1). For example,
                    // a list of three fills Text1/Url1 to Text3/Url3 and leaves 4 to 10
                    // unassigned; elements past the tenth are ignored.
                    if (aValue.Count > 0)
                    {
                        // A null element in the list throws when its text is read, and the whole
                        // conversion then logs and returns null instead of a partial record.
                        OprDbModel.Text1 = aValue[0].text;
                        OprDbModel.Url1 = aValue[0].url;
                    }
                    if (aValue.Count > 1)
                    {
                        OprDbModel.Text2 = aValue[1].text;
                        OprDbModel.Url2 = aValue[1].url;
                    }
                    if (aValue.Count > 2)
                    {
                        OprDbModel.Text3 = aValue[2].text;
                        OprDbModel.Url3 = aValue[2].url;
                    }
                    if (aValue.Count > 3)
                    {
                        OprDbModel.Text4 = aValue[3].text;
                        OprDbModel.Url4 = aValue[3].url;
                    }
                    if (aValue.Count > 4)
                    {
                        OprDbModel.Text5 = aValue[4].text;
                        OprDbModel.Url5 = aValue[4].url;
                    }
                    if (aValue.Count > 5)
                    {
                        OprDbModel.Text6 = aValue[5].text;
                        OprDbModel.Url6 = aValue[5].url;
                    }
                    if (aValue.Count > 6)
                    {
                        OprDbModel.Text7 = aValue[6].text;
                        OprDbModel.Url7 = aValue[6].url;
                    }
                    if (aValue.Count > 7)
                    {
                        OprDbModel.Text8 = aValue[7].text;
                        OprDbModel.Url8 = aValue[7].url;
                    }
                    if (aValue.Count > 8)
                    {
                        OprDbModel.Text9 = aValue[8].text;
                        OprDbModel.Url9 = aValue[8].url;
                    }
                    if (aValue.Count > 9)
                    {
                        OprDbModel.Text10 = aValue[9].text;
                        OprDbModel.Url10 = aValue[9].url;
                    }
                }
                // The record returned is new, so it carries no UUID, Bak values or tag from any
                // stored row.
                return OprDbModel;
            }
            catch (Exception ex)
            {
                // The log message comes from the string table and is passed along with the
                // exception.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(104718), ex);
                return null;
            }
        }
        /// <summary>
        /// 将DB的Model类型转换为API的Model类型
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Pro.QH360API.Model.Request.FengWuRequest.SublinksType> ConvertToAPIModel(MPCShortSublinks aValue)
        {
            try
            {
                // All ten Text/Url pairs are added in order, 1 to 10, before trailing empty pairs
                // are trimmed.
                List<Pro.QH360API.Model.Request.FengWuRequest.SublinksType> OprApiModels = new List<Pro.QH360API.Model.Request.FengWuRequest.SublinksType>();
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text1, url = aValue.Url1 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text2, url = aValue.Url2 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text3, url = aValue.Url3 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text4, url = aValue.Url4 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text5, url = aValue.Url5 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text6, url = aValue.Url6 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text7, url = aValue.Url7 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text8, url = aValue.Url8 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text9, url = aValue.Url9 });
                OprApiModels.Add(new Pro.QH360API.Model.Request.FengWuRequest.SublinksType { text = aValue.Text10, url = aValue.Url10 });
                // The loop walks back from the last pair, removing pairs whose text and url are
                // both null or empty, and stops at the first pair that has either. Example: only
                // pairs 1 and 3 set gives three elements, with an empty pair kept in the middle at
                // index 1.
                for (int i = OprApiModels.Count - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(OprApiModels[i].text) || !string.IsNullOrEmpty(OprApiModels[i].url))
                        break;
                    OprApiModels.RemoveAt(i);
                }
                // Each Text and Url field is compared with its Bak copy by ordinary string
                // equality, so null versus empty counts as a change. Every difference appends a
                // ModfColumn with the before value, the after value and a string-table label, in
                // the order Text1, Url1, Text2, Url2 and so on.
                if (aValue.Text1 != aValue.Text1Bak)
                {
                    // Modfs is appended to, not cleared, so calling this method twice on the same
                    // record records each difference twice.
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text1Bak, ColumnAfter = aValue.Text1, Column = StringTable.StringTable.GetString(108144) });
                }
                if (aValue.Url1 != aValue.Url1Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url1Bak, ColumnAfter = aValue.Url1, Column = StringTable.StringTable.GetString(108158) });
                }
                if (aValue.Text2 != aValue.Text2Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text2Bak, ColumnAfter = aValue.Text2, Column = StringTable.StringTable.GetString(108186) });
                }
                if (aValue.Url2 != aValue.Url2Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url2Bak, ColumnAfter = aValue.Url2, Column = StringTable.StringTable.GetString(108200) });
                }
                if (aValue.Text3 != aValue.Text3Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text3Bak, ColumnAfter = aValue.Text3, Column = StringTable.StringTable.GetString(108228) });
                }
                if (aValue.Url3 != aValue.Url3Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url3Bak, ColumnAfter = aValue.Url3, Column = StringTable.StringTable.GetString(108242) });
                }
                if (aValue.Text4 != aValue.Text4Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text4Bak, ColumnAfter = aValue.Text4, Column = StringTable.StringTable.GetString(108270) });
                }
                if (aValue.Url4 != aValue.Url4Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url4Bak, ColumnAfter = aValue.Url4, Column = StringTable.StringTable.GetString(108284) });
                }
                if (aValue.Text5 != aValue.Text5Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text5Bak, ColumnAfter = aValue.Text5, Column = StringTable.StringTable.GetString(108312) });
                }
                if (aValue.Url5 != aValue.Url5Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url5Bak, ColumnAfter = aValue.Url5, Column = StringTable.StringTable.GetString(108326) });
                }
                if (aValue.Text6 != aValue.Text6Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text6Bak, ColumnAfter = aValue.Text6, Column = StringTable.StringTable.GetString(108354) });
                }
                if (aValue.Url6 != aValue.Url6Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url6Bak, ColumnAfter = aValue.Url6, Column = StringTable.StringTable.GetString(108368) });
                }
                if (aValue.Text7 != aValue.Text7Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text7Bak, ColumnAfter = aValue.Text7, Column = StringTable.StringTable.GetString(108396) });
                }
                if (aValue.Url7 != aValue.Url7Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url7Bak, ColumnAfter = aValue.Url7, Column = StringTable.StringTable.GetString(108410) });
                }
                if (aValue.Text8 != aValue.Text8Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text8Bak, ColumnAfter = aValue.Text8, Column = StringTable.StringTable.GetString(108438) });
                }
                if (aValue.Url8 != aValue.Url8Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url8Bak, ColumnAfter = aValue.Url8, Column = StringTable.StringTable.GetString(108452) });
                }
                if (aValue.Text9 != aValue.Text9Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text9Bak, ColumnAfter = aValue.Text9, Column = StringTable.StringTable.GetString(108480) });
                }
                if (aValue.Url9 != aValue.Url9Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url9Bak, ColumnAfter = aValue.Url9, Column = StringTable.StringTable.GetString(108494) });
                }
                if (aValue.Text10 != aValue.Text10Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Text10Bak, ColumnAfter = aValue.Text10, Column = StringTable.StringTable.GetString(108524) });
                }
                if (aValue.Url10 != aValue.Url10Bak)
                {
                    aValue.Modfs.Add(new ModfColumn { ColumnBefore = aValue.Url10Bak, ColumnAfter = aValue.Url10, Column = StringTable.StringTable.GetString(108540) });
                }
                // The caller gets the trimmed pair list as the result, and the change entries end
                // up on aValue itself.
                return OprApiModels;
            }
            catch (Exception ex)
            {
                // A null aValue throws when Text1 is read, so it ends here: the error is logged
                // with a string-table message and null is returned.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(105958), ex);
                return null;
            }
        }
    }
}
