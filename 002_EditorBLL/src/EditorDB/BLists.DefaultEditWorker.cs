/*
 * Applies one edited value to a batch of list records picked by UUID. Each matching row is read
 * into an MLists model, and the column named by Owner.aColumn gets Owner.aData. The record is then
 * validated, its LocalStatus error list and Tag are refreshed, and the row is written back. The
 * method shares state with the rest of DefaultEditState: _TaskResult and Owner.aComm.IsCancel can
 * stop the work before and between rows, _UpdateColumns decides which columns the update command
 * writes, and _TaskCurrentCount with _TaskTotalCount drive progress reports. An edit to a
 * ClickTitle column spreads the same value across ClickTitle slots that depend on which slots the
 * record uses, so the update command is rebuilt for that row. Exceptions are logged and set
 * _TaskResult false instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BLists
    {
        private sealed partial class DefaultEditState
        {
            /// <summary>
            /// Handles one batch: taskUuid lists the record UUIDs to touch, and nothing is
            /// returned. The outcome is the rows written, the progress counter and, on an
            /// exception, _TaskResult set to false.
            /// </summary>
            internal void UpdateTaskRecords( List<long> taskUuid )
            {
                try
                {
                    // Returns at once when the task is already marked failed, so a batch started
                    // after a failure reads and writes nothing.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // Cancellation is polled through Owner.aComm; a cancelled run makes this call
                    // return before any command is built.
                    if (Owner.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                    // Matches only rows whose UUID is in taskUuid, so one select covers the whole
                    // batch.
                    SqlWhere where = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    sqlWhereList.Add(where);
                    DbCommand selectCommand = listDataAccess.GetSelectCommand(Owner._DBHelper.Conn, sqlWhereList, null, null, null);
                    // The update command is prepared once from _UpdateColumns and reused for every
                    // row; it is rebuilt below only when a ClickTitle edit changes the column set.
                    DbCommand updateCommand = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns.ToArray());
                    // Prepared once and run per row after the update, but only when
                    // EditorConfig.IgnoreTagCheck is 0.
                    DbCommand defaultTagCommand = DefaultTagCommand(Owner._DBHelper.Conn);
                    using (DbDataReader dataReader = listDataAccess.ExecuteReader(selectCommand))
                    {
                        // A null reader leaves the batch with no rows updated and no progress
                        // reported.
                        if (dataReader != null)
                        {
                            while (dataReader.Read())
                            {
                                // Re-checked for each row, so a failure or cancel takes effect
                                // between records; returning here still disposes the reader
                                // through the using block.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Owner.aComm.IsCancel)
                                {
                                    return;
                                }

                                MLists modelList = new MLists();
                                // The model starts as the stored record, so only the column set in
                                // the switch below differs from what was read.
                                ReaderToModel(dataReader, modelList, null);

                                // Only the column named in Owner.aColumn is changed. A column
                                // matching no case leaves the model as read, and the row is still
                                // validated, re-tagged and rewritten.
                                switch (Owner.aColumn)
                                {
                                    case JW_Lists.Text1:
                                        {
                                            modelList.Text1 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Text2:
                                        {
                                            modelList.Text2 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Text3:
                                        {
                                            modelList.Text3 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Text4:
                                        {
                                            modelList.Text4 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Text5:
                                        {
                                            modelList.Text5 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Text6:
                                        {
                                            modelList.Text6 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Title1:
                                        {
                                            modelList.Title1 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Title2:
                                        {
                                            modelList.Title2 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Title3:
                                        {
                                            modelList.Title3 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Title4:
                                        {
                                            modelList.Title4 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Title5:
                                        {
                                            modelList.Title5 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Title6:
                                        {
                                            modelList.Title6 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Description1:
                                        {
                                            modelList.Description1 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Description2:
                                        {
                                            modelList.Description2 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Description3:
                                        {
                                            modelList.Description3 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Description4:
                                        {
                                            modelList.Description4 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Description5:
                                        {
                                            modelList.Description5 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Description6:
                                        {
                                            modelList.Description6 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Url1:
                                        {
                                            modelList.Url1 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Url2:
                                        {
                                            modelList.Url2 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Url3:
                                        {
                                            modelList.Url3 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Url4:
                                        {
                                            modelList.Url4 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Url5:
                                        {
                                            modelList.Url5 = Owner.aData;
                                            break;
                                        }
                                    case JW_Lists.Url6:
                                        {
                                            modelList.Url6 = Owner.aData;
                                            break;
                                        }
                                    // Any of ClickTitle1 to ClickTitle4 sets all four to the same
                                    // value, plus ClickTitle5 and ClickTitle6 when the record uses
                                    // those slots. A slot counts as used when any of its
                                    // ClickTitle, Description, Text, Title or Url values is
                                    // non-empty. Example: editing ClickTitle2 on a record whose
                                    // Text5 is set and whose slot 6 is empty writes ClickTitle1 to
                                    // ClickTitle5 and leaves ClickTitle6 alone.
                                    case JW_Lists.ClickTitle1:
                                    case JW_Lists.ClickTitle2:
                                    case JW_Lists.ClickTitle3:
                                    case JW_Lists.ClickTitle4:
                                        {
                                            // The edited column is dropped first because it comes
                                            // back among the four columns added next.
                                            _UpdateColumns.Remove(Owner.aColumn);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle1);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle2);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle3);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle4);
                                            modelList.ClickTitle1 = Owner.aData;
                                            modelList.ClickTitle2 = Owner.aData;
                                            modelList.ClickTitle3 = Owner.aData;
                                            modelList.ClickTitle4 = Owner.aData;
                                            // Slot 6 is checked before slot 5, so a record using
                                            // slot 6 gets ClickTitle5 and ClickTitle6 even when
                                            // slot 5 itself is empty.
                                            if (!string.IsNullOrEmpty(modelList.ClickTitle6) || !string.IsNullOrEmpty(modelList.Description6) || !string.IsNullOrEmpty(modelList.Text6) || !string.IsNullOrEmpty(modelList.Title6) || !string.IsNullOrEmpty(modelList.Url6))
                                            {
                                                _UpdateColumns.Add(JW_Lists.ClickTitle5);
                                                modelList.ClickTitle5 = Owner.aData;
                                                _UpdateColumns.Add(JW_Lists.ClickTitle6);
                                                modelList.ClickTitle6 = Owner.aData;
                                            }
                                            else if (!string.IsNullOrEmpty(modelList.ClickTitle5) || !string.IsNullOrEmpty(modelList.Description5) || !string.IsNullOrEmpty(modelList.Text5) || !string.IsNullOrEmpty(modelList.Title5) || !string.IsNullOrEmpty(modelList.Url5))
                                            {
                                                _UpdateColumns.Add(JW_Lists.ClickTitle5);
                                                modelList.ClickTitle5 = Owner.aData;

                                            }
                                            // Rebuilt because _UpdateColumns now names more
                                            // columns than the command prepared before the loop.
                                            updateCommand = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns.ToArray());
                                            break;
                                        }
                                    // Editing ClickTitle5 always writes slots 1 to 5, and writes
                                    // slot 6 only when any field of that slot has content.
                                    case JW_Lists.ClickTitle5:
                                        {
                                            _UpdateColumns.Remove(Owner.aColumn);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle1);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle2);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle3);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle4);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle5);
                                            modelList.ClickTitle1 = Owner.aData;
                                            modelList.ClickTitle2 = Owner.aData;
                                            modelList.ClickTitle3 = Owner.aData;
                                            modelList.ClickTitle4 = Owner.aData;
                                            modelList.ClickTitle5 = Owner.aData;
                                            if (!string.IsNullOrEmpty(modelList.ClickTitle6) || !string.IsNullOrEmpty(modelList.Description6) || !string.IsNullOrEmpty(modelList.Text6) || !string.IsNullOrEmpty(modelList.Title6) || !string.IsNullOrEmpty(modelList.Url6))
                                            {
                                                _UpdateColumns.Add(JW_Lists.ClickTitle6);
                                                modelList.ClickTitle6 = Owner.aData;
                                            }
                                            updateCommand = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns.ToArray());
                                            break;
                                        }
                                    // Editing ClickTitle6 writes all six ClickTitle slots without
                                    // checking what the record holds.
                                    case JW_Lists.ClickTitle6:
                                        {
                                            _UpdateColumns.Remove(Owner.aColumn);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle1);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle2);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle3);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle4);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle5);
                                            _UpdateColumns.Add(JW_Lists.ClickTitle6);
                                            modelList.ClickTitle1 = Owner.aData;
                                            modelList.ClickTitle2 = Owner.aData;
                                            modelList.ClickTitle3 = Owner.aData;
                                            modelList.ClickTitle4 = Owner.aData;
                                            modelList.ClickTitle5 = Owner.aData;
                                            modelList.ClickTitle6 = Owner.aData;
                                            updateCommand = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns.ToArray());
                                            break;
                                        }
                                }

                                // Validation runs on the edited model under Owner.aKey. Each
                                // result becomes a LocalStatusModel that keeps only the column
                                // name and error code.
                                List<ValidResult> err = ToValid(Owner.aKey, modelList);
                                // Stays null when validation reports nothing, which sends the flow
                                // to the clearing branch below.
                                List<LocalStatusModel> mlsList = null;
                                if ((err != null) && (err.Count > 0))
                                {
                                    mlsList = new List<LocalStatusModel>();
                                    foreach (ValidResult vr in err)
                                    {
                                        LocalStatusModel mls = new LocalStatusModel();
                                        mls.ColumnName = vr.ColumnName;
                                        mls.ErrorCode = vr.ErrorCode;
                                        mlsList.Add(mls);
                                    }
                                }
                                // LocalStatus holds a JSON list of column error entries. Only
                                // entries keyed by the table name (ToValid's column) are dropped and then
                                // replaced by the new results; entries for other columns are kept
                                // as they were.
                                List<LocalStatusModel> tmpMLS = JsonHelper.Deserialize<List<LocalStatusModel>>(modelList.LocalStatus);
                                if ((mlsList != null) && (mlsList.Count > 0))
                                {
                                    // A null tmpMLS starts a new list, so the first errors on a
                                    // record without stored status are still kept.
                                    if (tmpMLS == null)
                                    {
                                        tmpMLS = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        tmpMLS.RemoveAll(e => e.ColumnName == JW_Lists.TableName);
                                    }

                                    tmpMLS.AddRange(mlsList);
                                }
                                else
                                {
                                    if (tmpMLS != null)
                                    {
                                        // When validation finds no errors, the old list-validation
                                        // entries are still cleared, so a record fixed by this
                                        // edit loses its earlier error.
                                        tmpMLS.RemoveAll(e => e.ColumnName == JW_Lists.TableName);
                                    }
                                }
                                // An empty list is stored as an empty string rather than a
                                // serialized empty array, so a record with no errors left carries
                                // no status text.
                                if ((tmpMLS == null) || (tmpMLS.Count == 0))
                                {
                                    modelList.LocalStatus = string.Empty;
                                }
                                else
                                {
                                    modelList.LocalStatus = JsonHelper.SerializeObject(tmpMLS);
                                }

                                // Only a Default tag becomes Update; any other tag is kept as it
                                // is.
                                if (modelList.Tag == ETagType.Default)
                                {
                                    modelList.Tag = ETagType.Update;
                                }
                                // Every row in the batch gets the same _UpdateTime.
                                modelList.LastUpdateTime = _UpdateTime;

                                // The UUID parameter picks the row to update. The next call fills
                                // the values of the columns in _UpdateColumns from the model, the
                                // same column list the command was built from.
                                listDataAccess.SetParameter(updateCommand, JW_Lists.UUID, modelList.UUID);
                                listDataAccess.SetParameter( updateCommand, modelList, _UpdateColumns.ToArray() );
                                listDataAccess.ExecuteNonQuery( updateCommand );

                                // With IgnoreTagCheck at 0, the default-tag command runs for the
                                // same UUID right after each update; any other value skips it.
                                if( EditorConfig.IgnoreTagCheck == 0 )
                                {
                                    listDataAccess.SetParameter( defaultTagCommand, JW_Lists.UUID, modelList.UUID );
                                    listDataAccess.ExecuteNonQuery( defaultTagCommand );
                                }

                                // Records the changed record's GroupUUID under the Lists type in
                                // _TreeStatus.
                                Owner._TreeStatus.Add( EDataType.Lists, modelList.GroupUUID );
                                // The counter is passed by reference into CountIncrement and then
                                // reported against _TaskTotalCount, so progress moves once per
                                // written row.
                                Pro.Common.MyTools.CountIncrement( ref _TaskCurrentCount );
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch ( Exception ex )
                {
                    // Any exception, from building the commands to writing a row, is logged and
                    // marks the task failed. Until _TaskResult is set true again, later calls on
                    // this state return at the first check.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error( ex );
                    _TaskResult = false;
                }
            }
        }
    }
}
