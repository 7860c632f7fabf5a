using Editor.Domain.EditorDB;
using System;
using Editor.DalFactory;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using Editor.Domain.Common;
using jw_library;
using Editor.Domain.Config;
using Pro.Common.ATMLogic.Tool;
using Pro.ATMManager;
using Editor.Domain.SQL.DB;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Pro.QH360API;
using Editor.Domain.EditorModelEntity;
using Editor.BLL.Static;
using Pro.Common.ATMLogic;
using Pro.Common.Print;
using Editor.BLL.Factory;
using Privonex.Tracking.API;
using Editor.BLL.Factory.Ad;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 子词表
    /// </summary>
    public partial class BSublink
    {
        #region Private

        /// <summary>
        /// Fills aTargetModel from the reader's current row. A null or empty aColumns reads all 26
        /// sublink columns; otherwise only the listed ones are read. Any exception is logged and
        /// swallowed, so the model may be left partly filled.
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, Editor.Domain.EditorDB.MSublink aTargetModel, params SqlColumn[] aColumns)
        {
            try
            {
                // A null target returns before anything is read from aReader.
                if (aTargetModel == null)
                    return;

                // Full-row mode: the query must return every JW_Sublink column, or the first
                // missing one throws and the remaining setters never run.
                if (aColumns == null || aColumns.Length == 0)
                {
                    aTargetModel.SqlSetUUID(aReader[JW_Sublink.fUUID]);
                    aTargetModel.SqlSetID(aReader[JW_Sublink.fID]);
                    aTargetModel.SqlSetPlanUUID(aReader[JW_Sublink.fPlanUUID]);
                    aTargetModel.SqlSetPlanID(aReader[JW_Sublink.fPlanID]);
                    aTargetModel.SqlSetGroupUUID(aReader[JW_Sublink.fGroupUUID]);
                    aTargetModel.SqlSetGroupID(aReader[JW_Sublink.fGroupID]);
                    aTargetModel.SqlSetConflictsStatus(aReader[JW_Sublink.fConflictsStatus]);
                    aTargetModel.SqlSetRepeatStatus(aReader[JW_Sublink.fRepeatStatus]);
                    aTargetModel.SqlSetOnlineStatus(aReader[JW_Sublink.fOnlineStatus]);
                    aTargetModel.SqlSetLocalStatus(aReader[JW_Sublink.fLocalStatus]);
                    aTargetModel.SqlSetTag(aReader[JW_Sublink.fTag]);
                    aTargetModel.SqlSetTagBak(aReader[JW_Sublink.fTagBak]);
                    aTargetModel.SqlSetDescUrl(aReader[JW_Sublink.fDescUrl]);
                    aTargetModel.SqlSetDescUrlBak(aReader[JW_Sublink.fDescUrlBak]);
                    aTargetModel.SqlSetDesc(aReader[JW_Sublink.fDesc]);
                    aTargetModel.SqlSetDescBak(aReader[JW_Sublink.fDescBak]);
                    aTargetModel.SqlSetPosition(aReader[JW_Sublink.fPosition]);
                    aTargetModel.SqlSetPositionBak(aReader[JW_Sublink.fPositionBak]);
                    aTargetModel.SqlSetDeviceType(aReader[JW_Sublink.fDeviceType]);
                    aTargetModel.SqlSetDeviceTypeBak(aReader[JW_Sublink.fDeviceTypeBak]);
                    aTargetModel.SqlSetPause(aReader[JW_Sublink.fPause]);
                    aTargetModel.SqlSetPauseBak(aReader[JW_Sublink.fPauseBak]);
                    aTargetModel.SqlSetRepeat(aReader[JW_Sublink.fRepeat]);
                    aTargetModel.SqlSetRepeatBak(aReader[JW_Sublink.fRepeatBak]);
                    aTargetModel.SqlSetSublinkCreateTime(aReader[JW_Sublink.fSublinkCreateTime]);
                    aTargetModel.SqlSetLastUpdateTime(aReader[JW_Sublink.fLastUpdateTime]);
                    // Return here so the per-column loop below does not run in full-row mode.
                    return;
                }

                foreach (var item in aColumns)
                {
                    object aValue = null;

                    // The value is read before the switch, so every requested name must exist in
                    // the result set even if no case handles it. A missing column throws, and the
                    // columns after it are skipped. Names that match no case are read and then
                    // ignored.
                    aValue = aReader[item.ColumnName];

                    switch (item.ColumnName)
                    {
                        case JW_Sublink.fUUID:
                            aTargetModel.SqlSetUUID(aValue);
                            break;
                        case JW_Sublink.fID:
                            aTargetModel.SqlSetID(aValue);
                            break;
                        case JW_Sublink.fPlanUUID:
                            aTargetModel.SqlSetPlanUUID(aValue);
                            break;
                        case JW_Sublink.fPlanID:
                            aTargetModel.SqlSetPlanID(aValue);
                            break;
                        case JW_Sublink.fGroupUUID:
                            aTargetModel.SqlSetGroupUUID(aValue);
                            break;
                        case JW_Sublink.fGroupID:
                            aTargetModel.SqlSetGroupID(aValue);
                            break;
                        case JW_Sublink.fConflictsStatus:
                            aTargetModel.SqlSetConflictsStatus(aValue);
                            break;
                        case JW_Sublink.fRepeatStatus:
                            aTargetModel.SqlSetRepeatStatus(aValue);
                            break;
                        case JW_Sublink.fOnlineStatus:
                            aTargetModel.SqlSetOnlineStatus(aValue);
                            break;
                        case JW_Sublink.fLocalStatus:
                            aTargetModel.SqlSetLocalStatus(aValue);
                            break;
                        case JW_Sublink.fTag:
                            aTargetModel.SqlSetTag(aValue);
                            break;
                        case JW_Sublink.fTagBak:
                            aTargetModel.SqlSetTagBak(aValue);
                            break;
                        case JW_Sublink.fDescUrl:
                            aTargetModel.SqlSetDescUrl(aValue);
                            break;
                        case JW_Sublink.fDescUrlBak:
                            aTargetModel.SqlSetDescUrlBak(aValue);
                            break;
                        case JW_Sublink.fDesc:
                            aTargetModel.SqlSetDesc(aValue);
                            break;
                        case JW_Sublink.fDescBak:
                            aTargetModel.SqlSetDescBak(aValue);
                            break;
                        case JW_Sublink.fPosition:
                            aTargetModel.SqlSetPosition(aValue);
                            break;
                        case JW_Sublink.fPositionBak:
                            aTargetModel.SqlSetPositionBak(aValue);
                            break;
                        case JW_Sublink.fDeviceType:
                            aTargetModel.SqlSetDeviceType(aValue);
                            break;
                        case JW_Sublink.fDeviceTypeBak:
                            aTargetModel.SqlSetDeviceTypeBak(aValue);
                            break;
                        case JW_Sublink.fPause:
                            aTargetModel.SqlSetPause(aValue);
                            break;
                        case JW_Sublink.fPauseBak:
                            aTargetModel.SqlSetPauseBak(aValue);
                            break;
                        case JW_Sublink.fRepeat:
                            aTargetModel.SqlSetRepeat(aValue);
                            break;
                        case JW_Sublink.fRepeatBak:
                            aTargetModel.SqlSetRepeatBak(aValue);
                            break;
                        case JW_Sublink.fSublinkCreateTime:
                            aTargetModel.SqlSetSublinkCreateTime(aValue);
                            break;
                        case JW_Sublink.fLastUpdateTime:
                            aTargetModel.SqlSetLastUpdateTime(aValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Not rethrown: the caller gets no signal, and fields set before the failure keep
                // their new values.
                Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// Resets identity, status, tag, pause and timestamps for a newly added sublink. Plan and
        /// group links, description, URL, position, device type, repeat and their Bak copies keep
        /// whatever aSource already holds.
        /// </summary>
        public static void SetAddDefaultBase(DBKey aKey, Editor.Domain.EditorDB.MSublink aSource)
        {
            try
            {
                if (aSource == null)
                    return;

                // Always a fresh UUID, so a record copied from an existing one never keeps its
                // source's UUID.
                aSource.UUID = GuidFactory.GetGuid(aKey);
                aSource.ID = 0;
                aSource.ConflictsStatus = 0;
                aSource.RepeatStatus = 0;
                aSource.OnlineStatus = EOnlineStatus.UnAudited;
                aSource.LocalStatus = string.Empty;
                aSource.Tag = ETagType.None;
                // TagBak is set to the same value as Tag, so the new record starts with its
                // current and Bak values equal.
                aSource.TagBak = ETagType.None;
                aSource.Pause = EPause.Off;
                // PauseBak is set to match Pause, in the same way as the tag pair above.
                aSource.PauseBak = EPause.Off;
                // Local time, read twice, so the two timestamps can differ slightly.
                aSource.SublinkCreateTime = DateTime.Now;
                aSource.LastUpdateTime = DateTime.Now;

            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
        #endregion
    }
}
