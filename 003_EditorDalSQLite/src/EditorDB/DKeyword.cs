/*
 * Builds, without running, one SQLite INSERT ... SELECT command that duplicates the JW_Keyword
 * rows matching a given SUUID back into the same table. The new rows get fresh identity, plan,
 * group and status values from bound parameters. Layout, text, resource, version and tree fields
 * are read from the source rows inside SQLite. The caller supplies an already created connection,
 * receives the command, and must execute it and dispose it; nothing here opens the connection,
 * sets a transaction or touches the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;

using IDal = Editor.DalInterface;
using DAL = Editor.DalSQLite;
using DalBasic = Editor.DalSQLite.Basic;
using Domain = Editor.Domain;
using DomainEditorDB = Editor.Domain.EditorDB;
using DomainResource = Editor.Domain.Resource;
using Pro.Common;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// Implements the IKeyword copy contract on top of DBasic; the only member shown keeps no state
    /// between calls, so each call builds an independent command.
    /// </summary>
    public class DKeyword : DalBasic.DBasic, IDal.EditorDB.IKeyword
    {
        #region Select

        #region 复制

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="aSUUID">新课件UUID</param>
        /// <param name="aPlanUUID">新方案UUID</param>
        /// <param name="aGroupUUID">新组UUID</param>
        /// <param name="aUUID">新UUID</param>
        public DbCommand GetCopyCommand(DbConnection aConn, Int64 aSUUID, Int64 aPlanUUID, Int64 aPlanID, Int64 aGroupUUID, Int64 aGroupID, Int64 aUUID)
        {
            // The whole statement is assembled in a single Append, so the StringBuilder only holds
            // one concatenated string; the filter value aSUUID is spliced in as text, e.g. aSUUID
            // = 42 ends the statement with "JW_Keyword.SUUID=42" (table and field names taken from
            // the JW_Keyword constants).
            StringBuilder vStr = new StringBuilder();
            // Collects the parameters for the thirteen "@" placeholders in the SELECT list; each
            // ParameterName below must equal a placeholder name exactly, or SQLite leaves that
            // placeholder unbound.
            List<SQLiteParameter> vParameterList = new List<SQLiteParameter>();

            // The insert column list and the SELECT list are matched by position, so a field added
            // or moved in one must change at the same place in the other. Each Background scale,
            // position, size, rotate, opacity and IsFlip column receives the source row's Background
            // value. The SUUID column is copied unchanged from the source row, so aSUUID only
            // selects which rows are copied. If no row has that SUUID, nothing is inserted and no
            // error is raised.
            vStr.Append("Insert Into "
                            + DomainEditorDB.JW_Keyword.TableName + "("
                            + DomainEditorDB.JW_Keyword.FieldNameUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameMasterUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNamePlanUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNamePlanIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameGroupUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameGroupIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameSimplePlanIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameComplexPlanIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameOnlineStatusConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBeforeOnlineStatusConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameSUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameIndexNumberConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameIsEnabledConst + ", "

                            + DomainEditorDB.JW_Keyword.FieldNameContentScaleXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundScaleXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentScaleYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundScaleYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentPositionXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundPositionXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentPositionYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundPositionYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentWConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundWConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentHConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundHConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentRotateConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundRotateConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentOpacityConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundOpacityConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentIsFlipConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundIsFlipConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBigTextConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameSmallTextConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentColorConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentResourceUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundResourceUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameModifyDateTimeConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundTypeConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundColorConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentFlipConst + ", "

                            + DomainEditorDB.JW_Keyword.FieldNameVersionConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameParentIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameLastSelectChildIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameXMLTypeConst + ")"
                            + " SELECT "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameUUIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameMasterUUIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNamePlanUUIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNamePlanIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameGroupUUIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameGroupIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameSimplePlanIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameComplexPlanIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameOnlineStatusConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameBeforeOnlineStatusConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameSUUIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameIndexNumberConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameIsEnabledConst + ", "

                            + DomainEditorDB.JW_Keyword.FieldNameContentScaleXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundScaleXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentScaleYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundScaleYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentPositionXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundPositionXConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentPositionYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundPositionYConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentWConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundWConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentHConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundHConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentRotateConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundRotateConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentOpacityConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundOpacityConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentIsFlipConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundIsFlipConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBigTextConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameSmallTextConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentColorConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentResourceUUIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundResourceUUIDConst + ", "
                            + "@" + DomainEditorDB.JW_Keyword.FieldNameModifyDateTimeConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundTypeConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameBackgroundColorConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameContentFlipConst + ", "

                            + DomainEditorDB.JW_Keyword.FieldNameVersionConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameParentIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameLastSelectChildIDConst + ", "
                            + DomainEditorDB.JW_Keyword.FieldNameXMLTypeConst + " From " + DomainEditorDB.JW_Keyword.TableName
                                 + " Where " + DomainEditorDB.JW_Keyword.TableName + "." + DomainEditorDB.JW_Keyword.FieldNameSUUIDConst + "=" + aSUUID);

            // The new row's UUID is taken from aUUID, not from the source row; MasterUUID is
            // cleared to 0 as an Int64 literal so the copy is not tied to any master record.
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameUUIDConst, Value = aUUID });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameMasterUUIDConst, Value = 0L });
            // PlanUUID, PlanID, GroupUUID and GroupID come straight from the caller, which places
            // the copied rows under the target plan and group; the source row's values for these
            // four columns are not read at all.
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNamePlanUUIDConst, Value = aPlanUUID });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNamePlanIDConst, Value = aPlanID });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameGroupUUIDConst, Value = aGroupUUID });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameGroupIDConst, Value = aGroupID });
            // SimplePlanID and ComplexPlanID are reset to 0, so links the source row had to those
            // plans are not carried into the copy.
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameSimplePlanIDConst, Value = 0 });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameComplexPlanIDConst, Value = 0 });
            // A copy always starts as Draft, with its previous status recorded as Unpublished,
            // whatever status the source row had; these enum values are passed as the parameter
            // values without conversion here.
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameOnlineStatusConst, Value = Domain.CommEnum.EOnlineStatus.Draft });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameBeforeOnlineStatusConst, Value = Domain.CommEnum.EOnlineStatus.Unpublished });
            // IndexNumber is forced to 1 and IsEnabled to 1 for every copied row, rather than
            // keeping the source row's ordering position or enabled flag.
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameIndexNumberConst, Value = 1 });
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameIsEnabledConst, Value = 1 });
            // ModifyDateTime is stamped once, when the command is built, from
            // MyTools.CurrentDateTime(); if the command is executed later, the stored time is the
            // build time, not the execution time.
            vParameterList.Add(new SQLiteParameter { ParameterName = "@" + DomainEditorDB.JW_Keyword.FieldNameModifyDateTimeConst, Value = MyTools.CurrentDateTime() });

            // A concrete SQLiteCommand is created but returned as DbCommand, so callers work
            // against the base ADO.NET type while the SQLiteParameter objects above still match
            // this provider.
            DbCommand aCmd = new SQLiteCommand();
            // Only the connection is attached; if the caller runs the copy inside a transaction,
            // it must set the command's Transaction itself before executing, because none is
            // assigned here.
            aCmd.Connection = aConn;
            // CommandText is fixed at this point, including the concatenated SUUID filter, so
            // reusing the returned command for another SUUID would need new text, not just new
            // parameter values.
            aCmd.CommandText = vStr.ToString();
            // AddRange takes the parameters in the order they were listed, but SQLite matches them
            // by name, so the list order does not have to follow the column order.
            aCmd.Parameters.AddRange(vParameterList.ToArray());
            // Ownership passes to the caller: the command is not executed or disposed here, and
            // when run, the number of inserted rows equals the number of JW_Keyword rows whose
            // SUUID matches.
            return aCmd;
        }

        #endregion
        #endregion
    }
}
