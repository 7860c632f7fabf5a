/*
 * Reads single mobile short sublink rows from the database and validates rows. It also converts
 * between the local model's ten numbered Text/Url pairs and the API's list of SublinksType items.
 * Lookups build a DBHelper from a DBKey and read through MobileShortSublinksDal. ConvertToAPIModel
 * also appends a ModfColumn change record to the model's Modfs for every Text or Url field that
 * differs from its Bak copy. Nearly every public method catches its own exceptions, logs them
 * through ServiceLocator.GetLogParent(), and returns null, an empty result or nothing, so callers
 * see failures only as missing data.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.QH360API.Model.Request.FengWuRequest;
using Editor.Domain.CommEnum;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region 获取

        #region 根据主键查询，获取单个对象
        /// <summary>
        /// 根据主键查询，获取单个对象
        /// </summary>
        /// <param name="aKey">连接库的索引</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MMobileShortSublinks GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            // Resolves the key into a DBHelper and hands its connection to the GetByIndex overload
            // that takes a connection. A failure while building the helper or running the query is
            // logged and turned into null, so a null return can mean either "no such row" or
            // "lookup failed".
            try
            {
                var helper = new DBHelper(aKey);
                return GetByIndex(helper.Conn, aUUID, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region 根据重复项查询，获取单个对象
        /// <summary>
        /// 根据重复项查询，获取单个对象
        /// </summary>
        /// <param name="aKey">连接库的索引</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MMobileShortSublinks GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            // The outer try covers building the DBHelper from the key, and the inner try covers
            // building and running the query. Both catch blocks log the exception and return null,
            // so the caller cannot tell a failure from a missing row.
            try
            {
                var helper = new DBHelper(aKey);
                try
                {
					// Three equality conditions, all joined with And, narrow the match to the
					// given repeat value within one plan and one group. The column names come from
					// StringTable ids rather than literals.
					List<SqlWhere> sqlWheres = new List<SqlWhere>();

                    SqlWhere whereTagType = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(102716), aRepeat);
                    sqlWheres.Add(whereTagType);
                    SqlWhere wherePlanUuid = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19130), aPlanUuid);
                    sqlWheres.Add(wherePlanUuid);
                    SqlWhere whereGroupUuid = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19108), aGroupUuid);
                    sqlWheres.Add(whereGroupUuid);

                    List<SqlColumn> columnCollection = new List<SqlColumn>();
                    // Each requested column name becomes a SqlColumn bound to this table, so only
                    // those columns are selected and later copied into the model.
                    foreach (var item in aColumns)
                    {
                        columnCollection.Add(new SqlColumn() { ColumnName = item, TableName = JW_MobileShortSublinks.TableName });
                    }

                    List<MMobileShortSublinks> result = new List<MMobileShortSublinks>();
                    var cmd = MobileShortSublinksDal.GetSelectCommand(helper.Conn, sqlWheres, null, null, columnCollection.ToArray());
                    // The reader is disposed when the block ends, including when ReaderToModel
                    // throws partway through a row.
                    using (var reader = MobileShortSublinksDal.ExecuteReader(cmd))
                    {
                        // A null reader leaves the result list empty, which ends in a null return
                        // rather than an exception.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                var item = new MMobileShortSublinks();
                                // ReaderToModel fills only the columns listed in columnCollection.
                                // Any field that was not requested keeps the value it had when the
                                // MMobileShortSublinks was constructed.
                                ReaderToModel(reader, item, columnCollection.ToArray());
                                result.Add(item);
                                // The loop stops after the first row, so at most one record is
                                // returned even when several rows share the same repeat value,
                                // plan and group. The record returned is whichever row the reader
                                // yields first.
                                break;
                            }
                        }
                    }

                    // Empty result (no match or null reader) gives null; otherwise the single
                    // collected row.
                    return result.Count > 0 ? result[0] : null;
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
        #endregion
        #endregion

        #region 设置
        #region 根据主键修改给定行的字段为默认值
        /// <summary>
        /// 根据主键修改给定行的字段为默认值
        /// </summary>
        /// <param name="aKey">连接库的索引</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MMobileShortSublinks aSource)
        {
            // A null source is skipped without logging. Otherwise the work is passed to
            // SetAddDefaultBase, and any exception it throws is logged here instead of reaching
            // the caller.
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
        #endregion

		#region 其它

		#region 判断指定行里指定的列是否是重复项
		/// <summary>
		/// 判断指定行里指定的列是否是重复项
		/// </summary>
		/// <param name="aColumns">列名集合</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool NeedRepeat(List<string> aColumns)
		{
			// Returns false for every column list, including null or empty, so no column of this
			// table is reported as needing a repeat check.
			return false;
		}
		#endregion

		#region 更新重复数据
		/// <summary>
		/// 更新重复数据
		/// </summary>
		/// <param name="aSource">数据源</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void UpdateRepeat(MMobileShortSublinks aSource)
		{

		}
		#endregion
		#endregion

        #region 数据有效性判断

        #region 校验指定行的值是否符合约束、类型格式等
        /// <summary>
        /// 校验指定行的值是否符合约束、类型格式等
        /// </summary>
        /// <param name="aKey">连接库的索引</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MMobileShortSublinks aItem)
        {
            // The same list instance is returned on every path. An empty list therefore means any
            // of: no errors, validation switched off, item null or deleted, or an exception that
            // was logged.
            List<ValidResult> result = new List<ValidResult>();
            try
            {
                // EditorConfig.IgnoreValidate set to 1 switches validation off globally and yields
                // an empty list.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return result;
                }

                // Null items and rows tagged ETagType.Delete are not validated and produce no
                // errors.
                if (aItem == null || aItem.Tag == ETagType.Delete)
                {
                    return result;
                }

                // The whole item is validated in one call, and only a non-null result whose
                // IsError is set is kept. Warnings or non-error results are discarded.
                var validResult = MobileShortSublinksValidate.Validate(aKey, aItem);
                if ((validResult != null) && validResult.IsError)
                {
                    // Stamping the item's UUID and a fixed column name onto the result lets the
                    // caller map the error back to this row. Every error from this item reports
                    // the same column name.
                    validResult.UUID = aItem.UUID;
                    validResult.ColumnName = StringTable.StringTable.GetString(25334);

                    lock (result)
                    {
                        result.Add(validResult);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }
        #endregion

        #region 重复校验数据的有效性
        /// <summary>
        /// 重复校验数据的有效性
        /// </summary>
        /// <param name="aConn">数据库连接对象</param>
        /// <param name="aParentUuids">父级的数据主键集合</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {

        }
        #endregion

        #region 冲突校验数据的有效性
        /// <summary>
        /// 冲突校验数据的有效性
        /// </summary>
        /// <param name="aConn">数据库连接对象</param>
        /// <param name="aParentUuids">父级的数据主键集合</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // The global IgnoreValidate switch skips the conflict check entirely, matching
                // ToValid.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }

                // A null or empty key list returns at once, before any parallel work is started.
                if((aParentUuids == null) || (aParentUuids.Count == 0))
                {
                    return;
                }
                
                // Parallel.ForEach hands each parent key to the delegate on thread-pool threads,
                // in no guaranteed order. An exception from any iteration surfaces as an
                // AggregateException, which the catch below logs.
                Parallel.ForEach(aParentUuids, (item) =>
                {
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
        #endregion

        #region 更新默认值标记
        /// <summary>
        /// 更新默认值标记
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aIndexs">索引集合</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            try
            {
                // A null or empty index list returns before any splitting or parallel work starts.
                if ((aIndexs == null) || (aIndexs.Count == 0))
                {
                    return;
                }
                // The indexes are split into groups by TaskSplitHelper using
                // EditorConfig.TaskCount, and each group goes to a parallel iteration. Groups are
                // handled concurrently, so no ordering between them can be relied on.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount), (item) =>
                {

                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region 转换

        #region 将网站端的对象转换为本地对象
        /// <summary>
        /// 将网站端的对象转换为本地对象
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MMobileShortSublinks ConvertToDBModel(List<SublinksType> aValue)
        {
            try
            {
                // A fresh model is always created. A null or empty list returns a model whose ten
                // Text/Url pairs are left at their constructed values rather than null.
                var result = new MMobileShortSublinks();

                // List element i fills pair i+1, and elements past the tenth are ignored. For
                // example, three elements set Text1..Text3 and Url1..Url3 and leave pairs 4 to 10
                // untouched, while twelve elements fill all ten pairs and drop the last two.
                if ((aValue != null) && (aValue.Count > 0))
                {
                    if (aValue.Count > 0)
                    {
                        // Only text and url are copied from each SublinksType. A null element in
                        // the list throws here, and the catch below turns that into a null result.
                        result.Text1 = aValue[0].text;
                        result.Url1 = aValue[0].url;
                    }
                    if (aValue.Count > 1)
                    {
                        result.Text2 = aValue[1].text;
                        result.Url2 = aValue[1].url;
                    }
                    if (aValue.Count > 2)
                    {
                        result.Text3 = aValue[2].text;
                        result.Url3 = aValue[2].url;
                    }
                    if (aValue.Count > 3)
                    {
                        result.Text4 = aValue[3].text;
                        result.Url4 = aValue[3].url;
                    }
                    if (aValue.Count > 4)
                    {
                        result.Text5 = aValue[4].text;
                        result.Url5 = aValue[4].url;
                    }
                    if (aValue.Count > 5)
                    {
                        result.Text6 = aValue[5].text;
                        result.Url6 = aValue[5].url;
                    }
                    if (aValue.Count > 6)
                    {
                        result.Text7 = aValue[6].text;
                        result.Url7 = aValue[6].url;
                    }
                    if (aValue.Count > 7)
                    {
                        result.Text8 = aValue[7].text;
                        result.Url8 = aValue[7].url;
                    }
                    if (aValue.Count > 8)
                    {
                        result.Text9 = aValue[8].text;
                        result.Url9 = aValue[8].url;
                    }
                    if (aValue.Count > 9)
                    {
                        result.Text10 = aValue[9].text;
                        result.Url10 = aValue[9].url;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null entry in aValue, is logged with the method name
                // and the whole conversion returns null instead of a partial model.
                ServiceLocator.GetLogParent().Print.Error("BMobileShortSublinks.ConvertToDBModel()", ex);
                return null;
            }
        }
        #endregion

        #region 将本地对象转换为网站端的对象
        /// <summary>
        /// 将本地对象转换为网站端的对象
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<SublinksType> ConvertToAPIModel(MMobileShortSublinks aValue)
        {
            try
            {
                // All ten pairs are added in order first, so list position always matches the pair
                // number before trimming. A null aValue throws on the first access and ends in the
                // catch below.
                var result = new List<SublinksType>();
                result.Add(new SublinksType() { text = aValue.Text1, url = aValue.Url1 });
                result.Add(new SublinksType() { text = aValue.Text2, url = aValue.Url2 });
                result.Add(new SublinksType() { text = aValue.Text3, url = aValue.Url3 });
                result.Add(new SublinksType() { text = aValue.Text4, url = aValue.Url4 });
                result.Add(new SublinksType() { text = aValue.Text5, url = aValue.Url5 });
                result.Add(new SublinksType() { text = aValue.Text6, url = aValue.Url6 });
                result.Add(new SublinksType() { text = aValue.Text7, url = aValue.Url7 });
                result.Add(new SublinksType() { text = aValue.Text8, url = aValue.Url8 });
                result.Add(new SublinksType() { text = aValue.Text9, url = aValue.Url9 });
                result.Add(new SublinksType() { text = aValue.Text10, url = aValue.Url10 });

                // Walking backwards from the tenth entry, entries whose text and url are both null
                // or empty are removed until the first entry that has either one set. Gaps in the
                // middle are kept. For example, with only pairs 1 and 3 filled the list keeps
                // three entries, entry 2 holding empty values. With all ten pairs empty the list
                // ends up empty.
                for (int i = result.Count- 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(result[i].text) || !string.IsNullOrEmpty(result[i].url))
                    {
                        break;
                    }
                    result.RemoveAt(i);
                }

                //生成修改项
                if (aValue.Text1 != aValue.Text1Bak)
                {
                    // Fields are compared with string equality, so null and an empty string count
                    // as different and produce a change record. Records are appended to the
                    // existing Modfs without clearing it, so calling this method twice on the same
                    // object adds the same records again. If Modfs is null, the exception is
                    // caught below and null is returned.
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text1Bak,
                        ColumnAfter = aValue.Text1,
                        Column = "链接1链接名稱",
                    });
                }
                // Url fields are labelled with the bare link number, while Text fields carry the
                // longer name label. Each Text and Url pair therefore produces up to two records,
                // one for each field that changed.
                if (aValue.Url1 != aValue.Url1Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url1Bak,
                        ColumnAfter = aValue.Url1,
                        Column = "链接1",
                    });
                }
                if (aValue.Text2 != aValue.Text2Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text2Bak,
                        ColumnAfter = aValue.Text2,
                        Column = "链接2链接名稱",
                    });
                }
                if (aValue.Url2 != aValue.Url2Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url2Bak,
                        ColumnAfter = aValue.Url2,
                        Column = "链接2",
                    });
                }
                // The change records are built from all ten fields on the model, including pairs
                // that the trimming step above removed from the returned list. So clearing a
                // trailing link still records its old and new values.
                if (aValue.Text3 != aValue.Text3Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text3Bak,
                        ColumnAfter = aValue.Text3,
                        Column = "链接3链接名稱",
                    });
                }
                if (aValue.Url3 != aValue.Url3Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url3Bak,
                        ColumnAfter = aValue.Url3,
                        Column = "链接3",
                    });
                }
                if (aValue.Text4 != aValue.Text4Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text4Bak,
                        ColumnAfter = aValue.Text4,
                        Column = "链接4链接名稱",
                    });
                }
                if (aValue.Url4 != aValue.Url4Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url4Bak,
                        ColumnAfter = aValue.Url4,
                        Column = "链接4",
                    });
                }
                if (aValue.Text5 != aValue.Text5Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text5Bak,
                        ColumnAfter = aValue.Text5,
                        Column = "链接5链接名稱",
                    });
                }
                if (aValue.Url5 != aValue.Url5Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url5Bak,
                        ColumnAfter = aValue.Url5,
                        Column = "链接5",
                    });
                }
                if (aValue.Text6 != aValue.Text6Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text6Bak,
                        ColumnAfter = aValue.Text6,
                        Column = "链接6链接名稱",
                    });
                }
                if (aValue.Url6 != aValue.Url6Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url6Bak,
                        ColumnAfter = aValue.Url6,
                        Column = "链接6",
                    });
                }
                if (aValue.Text7 != aValue.Text7Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text7Bak,
                        ColumnAfter = aValue.Text7,
                        Column = "链接7链接名稱",
                    });
                }
                if (aValue.Url7 != aValue.Url7Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url7Bak,
                        ColumnAfter = aValue.Url7,
                        Column = "链接7",
                    });
                }
                if (aValue.Text8 != aValue.Text8Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text8Bak,
                        ColumnAfter = aValue.Text8,
                        Column = "链接8链接名稱",
                    });
                }
                if (aValue.Url8 != aValue.Url8Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url8Bak,
                        ColumnAfter = aValue.Url8,
                        Column = "链接8",
                    });
                }
                if (aValue.Text9 != aValue.Text9Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text9Bak,
                        ColumnAfter = aValue.Text9,
                        Column = "链接9链接名稱",
                    });
                }
                if (aValue.Url9 != aValue.Url9Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url9Bak,
                        ColumnAfter = aValue.Url9,
                        Column = "链接9",
                    });
                }
                if (aValue.Text10 != aValue.Text10Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Text10Bak,
                        ColumnAfter = aValue.Text10,
                        Column = "链接10链接名稱",
                    });
                }
                // Pair 10 is the last compared, so Modfs receives its records in the fixed order
                // Text1, Url1 up to Text10, Url10. Only the fields that actually changed appear in
                // that sequence.
                if (aValue.Url10 != aValue.Url10Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url10Bak,
                        ColumnAfter = aValue.Url10,
                        Column = "链接10",
                    });
                }

                // The trimmed list is returned whether or not any change records were added.
                return result;
            }
            catch (Exception ex)
            {
                // On failure the log names ConvertToDBModel rather than this method, and null is
                // returned. Any change records appended before the exception stay in Modfs.
                ServiceLocator.GetLogParent().Print.Error("BMobileShortSublinks.ConvertToDBModel()", ex);
                return null;
            }
        }
        #endregion
        #endregion
    }
}
