/*
 * Builds SQL filter conditions for group queries and reads a single group row by plan and repeat
 * value. GetGroupSearchWheres turns the tree view's search dictionary into a list of And-joined
 * conditions and uses GetChildTableName for the child-existence filter. GetIndexSearchWhere turns
 * a list of UUIDs into one condition, and GetByRepeat combines its own conditions with a column
 * list into a select command whose reader fills an MGroup. All conditions and commands come from
 * the shared groupDal, and every method logs exceptions through ServiceLocator instead of
 * throwing.
 */
using Bootstrap2;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.SQL;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 分组
    /// </summary>
    public partial class BGroup
    {
        /// <summary>
        /// 获得树查询条件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static List<SqlWhere> GetGroupSearchWheres(TreeViewSearchTask model)
        {
            // Conditions are appended as each search key is handled, so the caller gets every
            // condition added before any exception.
            List<SqlWhere> ret = new List<SqlWhere>();
            try
            {
                // A null model, a null Search dictionary or an empty one yields an empty list,
                // meaning no extra filtering.
                if (model != null && model.Search != null && model.Search.Count > 0)
                {
                    // Each key adds at most one condition, in the dictionary's enumeration order,
                    // and every condition uses the And connector.
                    foreach (TreeViewSearchType searchType in model.Search.Keys)
                    {
                        switch (searchType)
                        {
                            case TreeViewSearchType.Text:
                                {
                                    //名称
                                    object objName = model.Search[searchType];
                                    // Values that are null or empty strings add nothing; otherwise
                                    // the trimmed text is matched against the group Name with a
                                    // like condition, so "  abc " searches for "abc".
                                    if (objName != null && !string.IsNullOrEmpty(objName.ToString()))
                                    {
                                        SqlWhere where = groupDal.GetWhereLike(ESqlConnectionSign.And, JW_Group.Name, objName.ToString().Trim());
                                        ret.Add(where);
                                    }
                                }
                                break;
                            case TreeViewSearchType.Pause:
                                {
                                    object objPause = model.Search[searchType];
                                    if (objPause != null)
                                    {
                                        // This is an unboxing cast, so the stored value must be a
                                        // boxed EPause; any other type throws, and the outer catch
                                        // then ends the loop early.
                                        EPause ePause = (EPause)objPause;
                                        SqlWhere where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.Pause, ePause);
                                        ret.Add(where);
                                    }
                                }
                                break;
                            case TreeViewSearchType.OnlineStatus:
                                {
                                    // As in BPlan, any EOnlineStatus value filters on the effective status.
                                    if (model.Search[searchType] as EOnlineStatus? != null)
                                    {
                                        EOnlineStatus eOnLine = EOnlineStatus.Group_Effective;
                                        SqlWhere where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.OnlineStatus, eOnLine);
                                        ret.Add(where);

                                    }
                                }
                                break;
                            case TreeViewSearchType.Exist:
                                {
                                    //是否存在子数据
                                    TreeViewSearchExist searchExist = model.Search[searchType] as TreeViewSearchExist;
                                    // Data types with no mapped child table return null and add no
                                    // condition.
                                    string childTable = GetChildTableName(searchExist.Type);
                                    if (childTable != null)
                                    {
                                        string prefix = null;
                                        // Only ExistStatus values 0 and 1 pick a prefix; any other
                                        // value leaves it null and the filter is skipped.
                                        if (searchExist.ExistStatus == 0)
                                        {
                                            prefix = StringTable.StringTable.Get(103154);
                                        }
                                        else if (searchExist.ExistStatus == 1)
                                        {
                                            prefix = StringTable.StringTable.Get(103294);
                                        }

                                        if (prefix != null)
                                        {
                                            // The raw SQL is assembled from string-table fragments
                                            // with the child table name placed twice and the group
                                            // table name once, then passed as a custom condition
                                            // without parameters.
                                            string sql = prefix + childTable + StringTable.StringTable.Get(103212) + childTable
                                                + StringTable.StringTable.Get(103232) + JW_Group.TableName + StringTable.StringTable.Get(103270);
                                            SqlWhere where = groupDal.GetWhereCustom(ESqlConnectionSign.And, sql);
                                            ret.Add(where);
                                        }
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The error is logged and the conditions gathered so far are still returned.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ret;
        }

        /// <summary>
        /// 获取子数据类型对应的表名
        /// </summary>
        /// <param name="aDataType"></param>
        /// <returns>不支持的类型返回null</returns>
        private static string GetChildTableName(EDataType aDataType)
        {
            // Eleven data types map to child tables; every other value falls to the default and
            // returns null.
            switch (aDataType)
            {
                case EDataType.Idea:
                    return JW_Idea.TableName;
                case EDataType.Keyword:
                    return JW_Keyword.TableName;
                case EDataType.Sublink:
                    return JW_Sublink.TableName;
                case EDataType.Phone:
                    return JW_Phone.TableName;
                case EDataType.Windows:
                    return JW_Windows.TableName;
                case EDataType.Guides:
                    return JW_Guides.TableName;
                case EDataType.Lists:
                    return JW_Lists.TableName;
                case EDataType.Links:
                    return JW_Links.TableName;
                case EDataType.PCShortSublinks:
                    return JW_PCShortSublinks.TableName;
                case EDataType.MobileShortSublinks:
                    return JW_MobileShortSublinks.TableName;
                case EDataType.ShortGuides:
                    return JW_ShortGuides.TableName;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 获取索引查询拼接
        /// </summary>
        /// <param name="aIndexs"></param>
        /// <returns></returns>
        public static SqlWhere GetIndexSearchWhere(List<long> aIndexs)
        {
            try
            {
                // An empty or null list still returns a condition, comparing UUID with -1 so that
                // the query matches no rows instead of every row.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    //null 返回-1 查询不到任何结果
                    return groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, -1);
                }
                else if (aIndexs.Count == 1)
                {
                    // A single index uses plain equality, for example [5] gives UUID equal to 5.
                    return groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, aIndexs[0]);
                }
                else
                {
                    // Two or more indexes use a contain condition, for example [5, 7] matches UUID
                    // 5 or 7.
                    return groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aIndexs);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }

            // This is reached only after an exception, so callers must handle a null condition.
            return null;
        }


        /// <summary>
        /// 根据day查已存在的next数据
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aPlanUuid"></param>
        /// <param name="aRepeat">当前天数</param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static MGroup GetByRepeat(DBKey aKey, long aPlanUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                // The helper is created outside the inner try, so a failure while opening the
                // connection is caught and logged by the outer handler.
                DBHelper dbHelper = new DBHelper(aKey);

                try
                {
                    var sqlWheres = new List<SqlWhere>();

                    // Both conditions are And-joined, so a row must match the repeat text and the
                    // plan UUID.
                    SqlWhere where0 = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.Repeat, aRepeat);
                    sqlWheres.Add(where0);

                    SqlWhere where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aPlanUuid);
                    sqlWheres.Add(where);

                    List<SqlColumn> sqlColumns = new List<SqlColumn>();
                    // Each requested column name is qualified with the group table, and the same
                    // array goes to both the select and ReaderToModel, so the selected columns and
                    // the mapped fields stay in the same order.
                    foreach (var col in aColumns)
                    {
                        sqlColumns.Add(new SqlColumn
                        {
                            ColumnName = col,
                            TableName = JW_Group.TableName
                        });
                    }

                    var lstModel = new List<MGroup>();
                    var cmd = groupDal.GetSelectCommand(dbHelper.Conn, sqlWheres, null, null, sqlColumns.ToArray());

                    using (DbDataReader dr = groupDal.ExecuteReader(cmd))
                    {
                        if (dr != null)
                        {
                            while (dr.Read())
                            {
                                var model = new MGroup();
                                // Only the requested columns are copied into the model, and its
                                // other fields keep their defaults.
                                ReaderToModel(dr, model, sqlColumns.ToArray());
                                lstModel.Add(model);
                                // The loop stops after the first row, so when several groups share
                                // the plan and repeat value only the first one the reader returns
                                // is used.
                                break;
                            }
                        }
                    }

                    // Null means no matching row or a null reader.
                    return (lstModel.Count > 0) ? lstModel[0] : null;
                }
                catch (Exception ex)
                {
                    // Errors from building or running the command are logged, and the method
                    // returns null as it does when no row matches.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // This catches failures from DBHelper creation, which the inner handler does not
                // cover.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
