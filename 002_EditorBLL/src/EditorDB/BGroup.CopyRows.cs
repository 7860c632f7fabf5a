/*
 * Copies the groups of one plan into a new plan and builds tag filters for group lookups. Both
 * copy methods read groups with a single reader. For each group they run a copy command under a
 * fresh UUID, register the copy in the grid index, tree and edit-status agents, and then paste its
 * child records of eleven kinds in parallel under the new group. CopyGroupRows also removes each
 * source group afterwards, while CopyGroupRowsBatch leaves sources in place. Both collect the
 * changed plan UUIDs and pass them to RepeatValid once the loop ends, unless the configuration
 * skips that check. GetListByImageIDs and AppendTagWheres turn a tag list into an exact JSON match
 * or a set of OR-joined LIKE clauses on the Negative column.
 */
using System;
using Bootstrap2;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 业务逻辑类BGroup 的摘要说明。
    /// </summary>
    public partial class BGroup
    {
        #region 围绕树操作

        #region 复制

        /// <summary>
        /// 复制根节点
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyGroupRows(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, long aPlanUUID, long aNewPlanUUID, long aNewPlanID)
        {
            // Moves (cuts) every group of plan aPlanUUID into the new plan: each is copied with its
            // child items and the source is deleted. It returns false on cancel or on any exception
            // and true otherwise. Groups already copied before a cancel or failure stay in the new plan.
            try
            {
                //验证

                if (aComm.IsCancel)
                {
                    // A cancel seen before the query means nothing has been read or written yet.
                    return false;
                }

                // Only four columns are loaded: UUID names the row to copy and delete, Name labels
                // the new tree node, Tag picks physical or soft delete, and PlanUUID names the
                // source plan for edit history.
                SqlColumn[] columns = new SqlColumn[]
                {
						new SqlColumn { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName },
						new SqlColumn { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName },
						new SqlColumn { ColumnName = JW_Group.Name, TableName = JW_Group.TableName },
						new SqlColumn { ColumnName = JW_Group.Tag, TableName = JW_Group.TableName },

                };

                // The update command writes only these two columns, so removing a non-new group is
                // a soft delete that keeps the rest of the row.
                string[] updateColumns = new string[]
                {
						JW_Group.Tag,
                        JW_Group.LastUpdateTime,
                };

                // The dictionary serves as a set of plan UUIDs to re-check for duplicates, with
                // key equal to value. Repeated keys collapse, so three groups moved from plan 10
                // into plan 20 leave just the keys 20 and 10.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                bool _TaskResult = true;

                List<SqlWhere> wheres = new List<SqlWhere>();
                SqlWhere where = groupDal.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.PlanUUID, aPlanUUID);
                wheres.Add(where);

                // The select, update and delete commands are built once with a placeholder 0 key
                // and rebound with SetParameter for each row, rather than being rebuilt per group.
                DbCommand selectCmd = groupDal.GetSelectCommand(aConn, wheres, null, null, columns);
                DbCommand updateCmd = groupDal.GetUpdateCommand(aConn, 0, updateColumns);
                DbCommand deleteCmd = groupDal.GetDeleteCommand(aConn, 0);

                using (DbDataReader reader = groupDal.ExecuteReader(selectCmd))
                {

                    if (reader != null)
                    {
                        // Each group is fully handled before the next row is read: copy, index and
                        // tree entries, child pastes, then removal of the source.
                        while (reader.Read())
                        {
                            //验证
                            if (aComm.IsCancel)
                            {
                                // A cancel here leaves the groups already handled in their new
                                // state and skips RepeatValid for them.
                                return false;
                            }
                            MGroup model = new MGroup();
                            ReaderToModel(reader, model, columns);

                            // The fresh key is used both for the copied group row and as the new
                            // parent UUID for every child paste below.
                            long _newGuid = GuidFactory.GetGuid(aKey);

                            // The copy command takes the source UUID plus the target plan UUID,
                            // plan ID and new UUID, so the copy is written by the database layer
                            // rather than from the four columns loaded into model.
                            DbCommand copyCmd = groupDal.GetCopyCommand(aConn, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid);
                            groupDal.ExecuteNonQuery(copyCmd);

                            //同步网格索引
                            aGridAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid);
                            // The copy goes into the tree under the new plan with the source
                            // group's name, so the tree can show it without another query.
                            aTreeAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid, 0, model.Name, EPause.enable);

                            //添加编辑历史
                            aTreeStatus.Add(EDataType.Group, aNewPlanUUID);

                            // The target plan is recorded once per group; the dictionary keeps it
                            // to one key.
                            _ParentDic[aNewPlanUUID] = aNewPlanUUID;

                            /***复制资产关系***/
                            Parallel.Invoke(
                                () =>
                                {
                                    // Parallel.Invoke runs all eleven pastes at once and returns
                                    // only when every one has finished. Each gets the source group
                                    // UUID as the old parent and _newGuid as the new parent. If
                                    // any paste throws, the AggregateException reaches the catch
                                    // below and the method returns false.
                                    BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                },
                                () =>
                                {
                                    BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                }

                            );

                            //剪切：新增的原单元物理删除，其它标为删除
                            aGridAgent.Delete(EDataType.Group, model.UUID);
                            // The source group leaves the grid index and tree before its row is
                            // changed, so neither agent keeps showing the moved group.
                            aTreeAgent.Remove(model.UUID);
                            if (model.Tag == ETagType.Add)
                            {
                                // The same delete command is reused, with its UUID parameter set
                                // to the current source group.
                                groupDal.SetParameter(deleteCmd, JW_Group.UUID, model.UUID);
                                groupDal.ExecuteNonQuery(deleteCmd);
                            }
                            else
                            {
                                // Tag and time are set on the model first because SetParameter
                                // binds the updateColumns values from the model.
                                model.Tag = ETagType.Delete;
                                model.LastUpdateTime = DateTime.Now;

                                groupDal.SetParameter(updateCmd, JW_Group.UUID, model.UUID);
                                groupDal.SetParameter(updateCmd, model, updateColumns);
                                groupDal.ExecuteNonQuery(updateCmd);
                            }

                            //添加编辑历史
                            aTreeStatus.Add(EDataType.Group, model.PlanUUID);

                            // The source plan is also queued for the duplicate check, since it has
                            // lost a group.
                            _ParentDic[model.PlanUUID] = model.PlanUUID;

                        }

                    }

                }
                //未忽略数据重复校验
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // RepeatValid runs once for all recorded plans after the reader is closed, and
                    // only if the config value is 0 and at least one group was read. An empty
                    // source plan skips it.
                    RepeatValid(aConn, _ParentDic.Keys.ToList<long>());
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false; rows written before the exception are
                // not undone here.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 复制子节点
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyGroupRowsBatch(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, long aParentUUID, long aNewPlanUUID, long aNewPlanID)
        {
            // Copies groups whose PlanUUID equals aParentUUID into the new plan, with the same
            // child pastes. Unlike CopyGroupRows (the cut), source rows are left untouched, and only the
            // target plan is queued for the duplicate check.
            try
            {
                //验证

                if (aComm.IsCancel)
                {
                    // A cancel before the query returns false with nothing written.
                    return false;
                }

                SqlColumn[] columns = new SqlColumn[]
                {
						new SqlColumn { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName },
						new SqlColumn { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName },
						new SqlColumn { ColumnName = JW_Group.Name, TableName = JW_Group.TableName },
						new SqlColumn { ColumnName = JW_Group.Tag, TableName = JW_Group.TableName },
                };

                string[] updateColumns = new string[]
                {
						JW_Group.Tag,
                        JW_Group.LastUpdateTime,
                };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                bool _TaskResult = true;

                List<SqlWhere> wheres = new List<SqlWhere>();
                // Rows are matched by comparing the group's PlanUUID column with aParentUUID.
                SqlWhere where = groupDal.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.PlanUUID, aParentUUID);
                wheres.Add(where);

                DbCommand selectCmd = groupDal.GetSelectCommand(aConn, wheres, null, null, columns);
                groupDal.GetUpdateCommand(aConn, 0, updateColumns);
                groupDal.GetDeleteCommand(aConn, 0);

                using (DbDataReader reader = groupDal.ExecuteReader(selectCmd))
                {

                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            //验证
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MGroup model = new MGroup();
                            ReaderToModel(reader, model, columns);

                            // Each copy gets its own new UUID, which also becomes the parent of
                            // its pasted children.
                            long _newGuid = GuidFactory.GetGuid(aKey);

                            DbCommand itemCopyCmd = groupDal.GetCopyCommand(aConn, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid);
                            // Only the copy is written. No source row is deleted or soft-deleted,
                            // so the source plan is never added to _ParentDic.
                            groupDal.ExecuteNonQuery(itemCopyCmd);

                            //同步网格索引
                            aGridAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid);
                            aTreeAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid, 0, model.Name, EPause.enable);

                            //添加编辑历史
                            aTreeStatus.Add(EDataType.Group, aNewPlanUUID);

                            // Only the target plan can reach the duplicate check in this method.
                            _ParentDic[aNewPlanUUID] = aNewPlanUUID;

                            /***复制资产关系***/
                            Parallel.Invoke(
                                    () =>
                                    {
                                        // The eleven child pastes run at the same time, and the
                                        // loop waits for all of them before reading the next
                                        // group. An exception in any one ends the method through
                                        // the catch.
                                        BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    },
                                    () =>
                                    {
                                        BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0);
                                    }

                                );

                        }

                    }

                }
                //未忽略数据重复校验
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // The duplicate check runs once after all groups are copied. It is skipped
                    // when the config value is not 0 or when no group matched aParentUUID.
                    RepeatValid(aConn, _ParentDic.Keys.ToList<long>());
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Looks up groups by tags stored in the Negative column and loads only UUID, Name and
        /// Negative. A null key returns null, while a failed query is logged and returns the empty
        /// list created before the try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetListByImageIDs(DBKey aKey, List<string> aTags, bool aIsExact)
        {
            if (aKey == null)
            {
                return null;
            }
            List<MGroup> lst = new List<MGroup>();
            try
            {
                List<SqlWhere> sqlWheres = null;
                DBHelper dbHelper = new DBHelper(aKey);
                SqlColumn[] columns = new SqlColumn[]
                {
                    new SqlColumn(){TableName = JW_Group.TableName,ColumnName = JW_Group.UUID},
                    new SqlColumn(){TableName = JW_Group.TableName,ColumnName = JW_Group.Name},
                    new SqlColumn(){TableName = JW_Group.TableName,ColumnName = JW_Group.Negative},
                };
                // With a null or empty tag list no condition is built and GetList receives a null
                // where list.
                if (aTags != null && aTags.Count > 0)
                {
                    sqlWheres = new List<SqlWhere>();
                    if (aIsExact == false)
                    {

                        // A filterless parent clause joined with AND holds the per-tag OR clauses
                        // as one nested group, so they combine as a single condition.
                        SqlWhere tagWhere = new SqlWhere();
                        tagWhere.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.And;
                        tagWhere.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.None;
                        tagWhere.Group = new List<SqlWhere>();
                        AppendTagWheres(ref tagWhere, JW_Group.TableName, JW_Group.Negative, aTags);

                        sqlWheres.Add(tagWhere);

                    }
                    else
                    {
                        // Exact mode serializes the whole list to JSON and compares it for
                        // equality with the column. It matches only a stored value with the same
                        // tags in the same order and the same JSON form.
                        string imageId = MyJson.SerializeObject(aTags);
                        SqlWhere timeWhere = new SqlWhere() { TableName = JW_Group.TableName, ColumnName = JW_Group.Negative.ToString(), Value = imageId, ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.And, SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.Equal };
                        sqlWheres.Add(timeWhere);
                    }
                }

                // The connection comes from the DBHelper created from aKey; GetList runs the
                // filtered select on it.
                lst = GetList(dbHelper.Conn, sqlWheres, null, null, columns);

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return lst;
        }

        /// <summary>
        /// Fills sqlWhere with OR-joined LIKE '%tag%' clauses on the given table and column. Long
        /// lists are split between two nested OR groups. Exceptions are logged and not rethrown, so
        /// the caller gets back whatever had been added by then.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private  static void AppendTagWheres(ref SqlWhere sqlWhere, string aTable, string aColumn, List<string> aTags)
        {
            try{
                // The group list is replaced, so any clauses the caller put into sqlWhere.Group
                // before the call are dropped.
                sqlWhere.Group = new List<SqlWhere>();
                sqlWhere.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.None;
                sqlWhere.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.And;

                // Up to 500 tags all sit directly in sqlWhere.Group; above 500 they are divided
                // between two nested groups.
                if (aTags.Count > 500)
                {
                    SqlWhere tWhere1 = new SqlWhere();
                    tWhere1.Group = new List<SqlWhere>();
                    tWhere1.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.None;
                    tWhere1.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.OR;
                    SqlWhere tWhere2 = new SqlWhere();
                    tWhere2.Group = new List<SqlWhere>();
                    tWhere2.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.None;
                    tWhere2.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.OR;
                    int i = 0;
                    foreach (string tag in aTags)
                    {
                        i++;
                        SqlWhere tagWhere = new SqlWhere();
                        tagWhere.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.OR;
                        tagWhere.ColumnName = aColumn;
                        tagWhere.TableName = aTable;
                        tagWhere.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.Like;
                        // Each tag is trimmed and wrapped in wildcards, so a tag matches anywhere
                        // inside the column text.
                        tagWhere.Value = "%" + tag.Trim() + "%";
                        // i is counted up before this test, so tags 1 to 499 go into tWhere1 and
                        // tags from 500 on go into tWhere2. For 1200 tags that gives 499 and 701.
                        if (i < 500)
                        {
                            tWhere1.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.None;
                            tWhere1.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.OR;
                            tWhere1.Group.Add(tagWhere);
                        }
                        else
                        {

                            tWhere2.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.None;
                            tWhere2.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.OR;
                            tWhere2.Group.Add(tagWhere);
                        }
                    }

                    // Both nested groups carry the OR connector, so a row matching any tag in
                    // either group passes.
                    sqlWhere.Group.Add(tWhere1);

                    sqlWhere.Group.Add(tWhere2);
                }
                else
                {
                    // At 500 tags or fewer there is no nesting; each LIKE clause is added directly
                    // with an OR connector.
                    foreach (string tag in aTags)
                    {
                        SqlWhere tagWhere = new SqlWhere();
                        tagWhere.ConnectionSign = Editor.Domain.SQL.Enum.ESqlConnectionSign.OR;
                        tagWhere.ColumnName = aColumn;
                        tagWhere.TableName = aTable;
                        tagWhere.SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.Like;
                        tagWhere.Value = "%" + tag.Trim() + "%";
                        sqlWhere.Group.Add(tagWhere);
                    }
                }
            }
            catch(Exception ex){
                // Errors are only logged, so a partly built clause can still reach the query.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
