/*
 * Maps sublink rows from a data reader onto the sublink model, and stamps a new model with default
 * values before it is added. ReaderToModel either copies a fixed set of columns or only the
 * columns the caller names. It passes each raw reader value to the model's SqlSet methods, which
 * handle any conversion. SetAddDefaultBase works only on a model in memory: it gives it a fresh
 * key-based UUID, zeroes the ID and resets the status, tag, pause and time fields. Both methods
 * log failures through the service locator's logger, but only the reader mapping rethrows.
 */
using Editor.Domain.EditorDB;
using System;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Pro.QH360API;
using Editor.BLL.Factory;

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
        /// rethrown; the model may be left partly filled.
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, Editor.Domain.EditorDB.MSublink aTargetModel, params SqlColumn[] aColumns)
        {
            try
            {
                // A null model returns before the reader or the column list is touched, so a bad
                // reader goes unnoticed in that case.
                if (aTargetModel == null)
                    return;

                // The all-columns path never reads DefTag or UpdateTag, so those two reach the
                // model only when they are named in aColumns.
                if (aColumns == null || aColumns.Length == 0)
                {
                    // Raw values, including DBNull, are passed to the SqlSet methods as object,
                    // with no conversion here.
                    aTargetModel.SqlSetUUID(aReader[JW_Sublink.UUID]);
                    aTargetModel.SqlSetID(aReader[JW_Sublink.ID]);
                    aTargetModel.SqlSetPlanUUID(aReader[JW_Sublink.PlanUUID]);
                    aTargetModel.SqlSetPlanID(aReader[JW_Sublink.PlanID]);
                    aTargetModel.SqlSetGroupUUID(aReader[JW_Sublink.GroupUUID]);
                    aTargetModel.SqlSetGroupID(aReader[JW_Sublink.GroupID]);
                    aTargetModel.SqlSetConflictsStatus(aReader[JW_Sublink.ConflictsStatus]);
                    aTargetModel.SqlSetRepeatStatus(aReader[JW_Sublink.RepeatStatus]);
                    aTargetModel.SqlSetOnlineStatus(aReader[JW_Sublink.OnlineStatus]);
                    aTargetModel.SqlSetLocalStatus(aReader[JW_Sublink.LocalStatus]);
                    aTargetModel.SqlSetTag(aReader[JW_Sublink.Tag]);
                    aTargetModel.SqlSetTagBak(aReader[JW_Sublink.TagBak]);
                    aTargetModel.SqlSetDescUrl(aReader[JW_Sublink.DescUrl]);
                    aTargetModel.SqlSetDescUrlBak(aReader[JW_Sublink.DescUrlBak]);
                    aTargetModel.SqlSetDesc(aReader[JW_Sublink.Desc]);
                    aTargetModel.SqlSetDescBak(aReader[JW_Sublink.DescBak]);
                    aTargetModel.SqlSetPosition(aReader[JW_Sublink.Position]);
                    aTargetModel.SqlSetPositionBak(aReader[JW_Sublink.PositionBak]);
                    aTargetModel.SqlSetDeviceType(aReader[JW_Sublink.DeviceType]);
                    aTargetModel.SqlSetDeviceTypeBak(aReader[JW_Sublink.DeviceTypeBak]);
                    aTargetModel.SqlSetPause(aReader[JW_Sublink.Pause]);
                    aTargetModel.SqlSetPauseBak(aReader[JW_Sublink.PauseBak]);
                    aTargetModel.SqlSetRepeat(aReader[JW_Sublink.Repeat]);
                    aTargetModel.SqlSetRepeatBak(aReader[JW_Sublink.RepeatBak]);
                    aTargetModel.SqlSetSublinkCreateTime(aReader[JW_Sublink.SublinkCreateTime]);
                    aTargetModel.SqlSetLastUpdateTime(aReader[JW_Sublink.LastUpdateTime]);
                    // This return skips the column-list loop below.
                    return;
                }

                foreach (var item in aColumns)
                {
                    object aValue = null;

                    // The reader is indexed before the switch, so a name the reader lacks throws
                    // here even if no case handles it. A name the reader has but no case matches
                    // is read and dropped. A name listed twice is read and set twice.
                    aValue = aReader[item.ColumnName];

                    // Names are matched by exact, case-sensitive string comparison against the
                    // JW_Sublink constants, so a name in a different case reads a value but sets
                    // nothing.
                    switch (item.ColumnName)
                    {
                        case JW_Sublink.UUID:
                            aTargetModel.SqlSetUUID(aValue);
                            break;
                        case JW_Sublink.ID:
                            aTargetModel.SqlSetID(aValue);
                            break;
                        case JW_Sublink.PlanUUID:
                            aTargetModel.SqlSetPlanUUID(aValue);
                            break;
                        case JW_Sublink.PlanID:
                            aTargetModel.SqlSetPlanID(aValue);
                            break;
                        case JW_Sublink.GroupUUID:
                            aTargetModel.SqlSetGroupUUID(aValue);
                            break;
                        case JW_Sublink.GroupID:
                            aTargetModel.SqlSetGroupID(aValue);
                            break;
                        case JW_Sublink.ConflictsStatus:
                            aTargetModel.SqlSetConflictsStatus(aValue);
                            break;
                        case JW_Sublink.RepeatStatus:
                            aTargetModel.SqlSetRepeatStatus(aValue);
                            break;
                        case JW_Sublink.OnlineStatus:
                            aTargetModel.SqlSetOnlineStatus(aValue);
                            break;
                        case JW_Sublink.LocalStatus:
                            aTargetModel.SqlSetLocalStatus(aValue);
                            break;
                        case JW_Sublink.Tag:
                            aTargetModel.SqlSetTag(aValue);
                            break;
                        case JW_Sublink.TagBak:
                            aTargetModel.SqlSetTagBak(aValue);
                            break;
                        case JW_Sublink.DescUrl:
                            aTargetModel.SqlSetDescUrl(aValue);
                            break;
                        case JW_Sublink.DescUrlBak:
                            aTargetModel.SqlSetDescUrlBak(aValue);
                            break;
                        case JW_Sublink.Desc:
                            aTargetModel.SqlSetDesc(aValue);
                            break;
                        case JW_Sublink.DescBak:
                            aTargetModel.SqlSetDescBak(aValue);
                            break;
                        case JW_Sublink.Position:
                            aTargetModel.SqlSetPosition(aValue);
                            break;
                        case JW_Sublink.PositionBak:
                            aTargetModel.SqlSetPositionBak(aValue);
                            break;
                        case JW_Sublink.DeviceType:
                            aTargetModel.SqlSetDeviceType(aValue);
                            break;
                        case JW_Sublink.DeviceTypeBak:
                            aTargetModel.SqlSetDeviceTypeBak(aValue);
                            break;
                        case JW_Sublink.Pause:
                            aTargetModel.SqlSetPause(aValue);
                            break;
                        case JW_Sublink.PauseBak:
                            aTargetModel.SqlSetPauseBak(aValue);
                            break;
                        case JW_Sublink.Repeat:
                            aTargetModel.SqlSetRepeat(aValue);
                            break;
                        case JW_Sublink.RepeatBak:
                            aTargetModel.SqlSetRepeatBak(aValue);
                            break;
                        case JW_Sublink.SublinkCreateTime:
                            aTargetModel.SqlSetSublinkCreateTime(aValue);
                            break;
                        case JW_Sublink.LastUpdateTime:
                            aTargetModel.SqlSetLastUpdateTime(aValue);
                            break;
                        // These two cases are the only place in this file where DefTag and
                        // UpdateTag are filled from a row.
                        case JW_Sublink.DefTag:
                            aTargetModel.SqlSetDefTag(aValue);
                            break;
                        case JW_Sublink.UpdateTag:
                            aTargetModel.SqlSetUpdateTag(aValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown, so the caller learns of it; fields set before the failure keep their
                // new values.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Prepares a new sublink in place on aSource before it is added. Plan, group, description,
        /// URL, position, device type and repeat fields, and every Bak copy except TagBak and
        /// PauseBak, keep whatever the caller set. Nothing is read from the database here.
        /// </summary>
        public static void SetAddDefaultBase(DBKey aKey, Editor.Domain.EditorDB.MSublink aSource)
        {
            try
            {
                if (aSource == null)
                    return;

                // A new UUID is drawn from GuidFactory for aKey on each call, so calling this
                // twice on the same model replaces its identity. ID is reset to 0 alongside it.
                aSource.UUID = GuidFactory.GetGuid(aKey);
                aSource.ID = 0;
                aSource.ConflictsStatus = EConflictsStatus.Default;
                aSource.RepeatStatus = 0;
                aSource.OnlineStatus = EOnlineStatus.None;
                aSource.LocalStatus = string.Empty;
                // The current and Bak copies of Tag and Pause get the same value, so a freshly
                // prepared sublink starts with no difference between them.
                aSource.Tag = ETagType.Default;
                aSource.TagBak = ETagType.Default;
                aSource.Pause = EPause.enable;
                aSource.PauseBak = EPause.enable;
                // DateTime.Now is read twice in local time, so the two stamps can differ slightly
                // if a clock tick falls between the calls.
                aSource.SublinkCreateTime = DateTime.Now;
                aSource.LastUpdateTime = DateTime.Now;

            }
            catch (Exception ex)
            {
                // There is no rethrow, unlike ReaderToModel. The caller carries on unaware, with
                // only the fields set before the failure reset.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
    }
}
