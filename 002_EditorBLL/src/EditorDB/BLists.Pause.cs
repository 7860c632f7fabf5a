/*
 * Sets the pause state of list records in batches and notes which tree groups changed. Pause hands
 * a callback to a DBListsFactory update. For each list of UUIDs it receives, the callback reads
 * UUID, group and tag, then rewrites pause, tag and timestamp row by row, optionally runs the
 * default-tag command and reports progress. A failure in any batch sets a shared flag that makes
 * later work return early. AddDefaultTag runs a tag command over a set of indexes and logs any
 * failure.
 */
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Pro.Common;
using System.Linq;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    public partial class BLists
    {
        /// <summary>
        /// Sets every record the batch loader supplies to the given pause state; the account's shared
        /// connection stays open, and the tree groups touched are posted once after all batches.
        /// </summary>
        public void Pause(TaskCommand aComm, BLL.Factory.DBHelper aOD, EPause aData)
        {
            DbConnection aConn = aOD.Conn;
            {
                // With no connection nothing is read or updated, and the tree status is never
                // committed.
                if (aConn == null)
                {
                    return;
                }
                if (aComm.IsCancel)
                {
                    return;
                }
                var _DBHelper = aOD;
                // Collects the group UUIDs of every changed row across all batches, so the tree is
                // committed once at the end and not per row.
                var _TreeStatus = new BLL.Factory.TreeEditStatusFactory(aComm.Key);
                // Shared by every callback run; once an exception clears it, later callbacks and
                // the remaining rows of the current reader return at once.
                var _TaskResult = true;
                // Only UUID, group and tag are read, since the update needs no more; ReaderToModel
                // fills the model from just these columns.
                var _SelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }, new SqlColumn { ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName }, new SqlColumn { ColumnName = JW_Lists.Tag, TableName = JW_Lists.TableName } };
                var _UpdateColumns = new string[] { JW_Lists.Pause, JW_Lists.Tag, JW_Lists.LastUpdateTime };
                // Taken once, so every row paused in this call gets the same LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                var _TaskCurrentCount = 0;
                var _TaskTotalCount = 0;
                Action<List<long>> LoadCallback = delegate (List<long> taskUuid) 
                { 
                    try
                    {
                        if (!_TaskResult) { return; }
                        if (aComm.IsCancel) { return; }
                        var SqlWheres = new List<SqlWhere>();
                            // Limits the select to this batch's UUIDs; for a batch of 3, 7 and 9,
                            // at most those three rows are read.
                            var WhereContain = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);

                            SqlWheres.Add(WhereContain);


                        var SelectCommand = listDataAccess.GetSelectCommand(_DBHelper.Conn, SqlWheres, null, null, _SelectColumns);
                        // The update and tag commands are built once per batch and reused for
                        // every row, with only their parameters reset.
                        var UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _DBHelper.Conn, _UpdateColumns);
                        var UpdateCommandTag = DefaultTagCommand(_DBHelper.Conn);
                        using (var DataReader = listDataAccess.ExecuteReader(SelectCommand))
                        {
                            if (DataReader != null)
                            {
                                while (DataReader.Read())
                                {
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }
                                    var Model = new MLists();
                                    BLists.ReaderToModel(DataReader, Model, _SelectColumns);
                                    // A row still tagged Default is marked Update so it counts as
                                    // changed; any other tag is kept as read.
                                    if (Model.Tag == ETagType.Default) { Model.Tag = ETagType.Update; }
                                    Model.Pause = aData;
                                    Model.LastUpdateTime = _UpdateTime;

                                    // The UUID parameter selects the row to update, and the next
                                    // call fills in the new column values.
                                    listDataAccess.SetParameter(UpdateCommand, JW_Lists.UUID, Model.UUID);

                                    listDataAccess.SetParameter(UpdateCommand, Model, _UpdateColumns);

                                    listDataAccess.ExecuteNonQuery(UpdateCommand);

                                    //更新标签状态
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // The tag command runs only when tag checking is not
                                        // switched off in the config.
                                        listDataAccess.SetParameter(UpdateCommandTag, JW_Lists.UUID, Model.UUID);
                                        listDataAccess.ExecuteNonQuery(UpdateCommandTag);
                                    }
                                    //修改左侧树状态
                                    _TreeStatus.Add(EDataType.Lists, Model.GroupUUID);

                                    // The counter is shared across batches, so reported progress
                                    // keeps rising over the whole pause instead of restarting per
                                    // batch.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); _TaskResult = false; }
                };

                // The callback is run through the factory, and the tree is committed after it
                // returns, even if a batch failed.
                new BLL.Factory.DBListsFactory(aOD).Update(aComm, LoadCallback);
                _TreeStatus.Commit();
            }
        }

        /// <summary>
        /// 添加默认标签
        /// </summary>
        private void AddDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            // Exceptions are logged and swallowed, so a failed tag command does not reach the
            // caller.
            try
            {
                var aCommand = DefaultTagCommand(aConn, aIndexs);
                listDataAccess.ExecuteNonQuery(aCommand);
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
        }
    }
}
