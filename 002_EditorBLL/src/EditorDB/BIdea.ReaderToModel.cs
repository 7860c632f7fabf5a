/*
 * Copies the current row of a DbDataReader into an MIdea model, and fills in default values for a
 * new MIdea. ReaderToModel reads either a fixed full set of columns, when no column list is given,
 * or only the listed columns, which it routes by name to the matching SqlSet method on the model.
 * It does not call Read, so the caller must already have the reader on a row. SetAddDefaultBase
 * gives the model a UUID from GuidFactory for the given DBKey and resets its ID, status, tag,
 * pause and timestamp fields. Both methods return early on a null model and report exceptions to
 * the logger from ServiceLocator, but only ReaderToModel rethrows.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {
        #region ReaderToModel
        /// <summary>
        /// 从DbDataReader读取字段到MIdea
        /// </summary>
        /// <param name="aReader">查询到的DbDataReader</param>
        /// <param name="aTargetModel">目标MIdea</param>
        /// <param name="aColumns">数据库字段</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReaderToModel(DbDataReader aReader, MIdea aTargetModel,
            params SqlColumn[] aColumns)
        {
            // Any exception in this method is logged and rethrown. The model keeps whatever
            // fields were set before the failure. Because DbDataReader's
            // indexer throws for an unknown column name, a missing column stops the copy partway
            // through.
            try
            {
                // This check comes before any reader access, so a null model returns without
                // reading anything, even if the reader itself is null.
                if (aTargetModel == null)
                {
                    return;
                }
                // A null or empty list means every column is read. The params form makes a call
                // such as ReaderToModel(reader, model) arrive here with an empty array, not null.
                // Every column named below must be in the result set, or the indexer throws.
                if (aColumns == null || aColumns.Length <= 0)
                {
                    // Each value is passed on as a raw object, which may be DBNull.Value, and each
                    // SqlSet method does its own conversion.
                    aTargetModel.SqlSetUUID(aReader["UUID"]);
                    aTargetModel.SqlSetID(aReader["ID"]);
                    aTargetModel.SqlSetPlanUUID(aReader["PlanUUID"]);
                    aTargetModel.SqlSetPlanID(aReader["PlanID"]);
                    aTargetModel.SqlSetGroupUUID(aReader["GroupUUID"]);
                    aTargetModel.SqlSetGroupID(aReader["GroupID"]);
                    aTargetModel.SqlSetConflictsStatus(aReader["ConflictsStatus"]);
                    aTargetModel.SqlSetRepeatStatus(aReader["RepeatStatus"]);
                    aTargetModel.SqlSetOnlineStatus(aReader["OnlineStatus"]);
                    aTargetModel.SqlSetMobileOnlineStatus(aReader["MobileOnlineStatus"]);
                    aTargetModel.SqlSetLocalStatus(aReader["LocalStatus"]);
                    aTargetModel.SqlSetTag(aReader["Tag"]);
                    aTargetModel.SqlSetTagBak(aReader["TagBak"]);
                    aTargetModel.SqlSetTitle(aReader["Title"]);
                    aTargetModel.SqlSetTitleBak(aReader["TitleBak"]);
                    aTargetModel.SqlSetDesc1(aReader["Desc1"]);
                    aTargetModel.SqlSetDesc1Bak(aReader["Desc1Bak"]);
                    aTargetModel.SqlSetDesc2(aReader["Desc2"]);
                    aTargetModel.SqlSetDesc2Bak(aReader["Desc2Bak"]);
                    aTargetModel.SqlSetMobileVisitUrl(aReader["MobileVisitUrl"]);
                    aTargetModel.SqlSetMobileVisitUrlBak(aReader["MobileVisitUrlBak"]);
                    aTargetModel.SqlSetVisitUrl(aReader["VisitUrl"]);
                    aTargetModel.SqlSetVisitUrlBak(aReader["VisitUrlBak"]);
                    aTargetModel.SqlSetMobileShowUrl(aReader["MobileShowUrl"]);
                    aTargetModel.SqlSetMobileShowUrlBak(aReader["MobileShowUrlBak"]);
                    aTargetModel.SqlSetShowUrl(aReader["ShowUrl"]);
                    aTargetModel.SqlSetShowUrlBak(aReader["ShowUrlBak"]);
                    aTargetModel.SqlSetPause(aReader["Pause"]);
                    aTargetModel.SqlSetPauseBak(aReader["PauseBak"]);
                    aTargetModel.SqlSetRepeat(aReader["Repeat"]);
                    aTargetModel.SqlSetRepeatBak(aReader["RepeatBak"]);
                    aTargetModel.SqlSetLastUpdateTime(aReader["LastUpdateTime"]);
                    aTargetModel.SqlSetIsMedical(aReader["IsMedical"]);
                    aTargetModel.SqlSetIsMedicalBak(aReader["IsMedicalBak"]);
                    // The return keeps the per-column loop below from running a second time over
                    // the same fields.
                    return;
                }

                // Columns are applied in the caller's order. A name listed twice reads the same
                // column of the same row again and assigns the same value again.
                foreach (SqlColumn iColumn in aColumns)
                {
                    // The value is fetched before the switch, so every listed name, even one with
                    // no case below, must exist in the reader. If one does not, the indexer
                    // throws, and columns earlier in the list have already been written to the
                    // model.
                    var iColumnValue = aReader[iColumn.ColumnName];
                    // The case labels come from nameof on MIdea members, so a column matches only
                    // when its name equals the property name exactly. C# string switches compare
                    // case-sensitively, so a column named "title" would fall to the default branch
                    // and not set Title.
                    switch (iColumn.ColumnName)
                    {
                        case nameof(MIdea.UUID):
                            aTargetModel.SqlSetUUID(iColumnValue);
                            break;
                        case nameof(MIdea.ID):
                            aTargetModel.SqlSetID(iColumnValue);
                            break;
                        case nameof(MIdea.PlanUUID):
                            aTargetModel.SqlSetPlanUUID(iColumnValue);
                            break;
                        case nameof(MIdea.PlanID):
                            aTargetModel.SqlSetPlanID(iColumnValue);
                            break;
                        case nameof(MIdea.GroupUUID):
                            aTargetModel.SqlSetGroupUUID(iColumnValue);
                            break;
                        case nameof(MIdea.GroupID):
                            aTargetModel.SqlSetGroupID(iColumnValue);
                            break;
                        case nameof(MIdea.ConflictsStatus):
                            aTargetModel.SqlSetConflictsStatus(iColumnValue);
                            break;
                        case nameof(MIdea.RepeatStatus):
                            aTargetModel.SqlSetRepeatStatus(iColumnValue);
                            break;
                        case nameof(MIdea.OnlineStatus):
                            aTargetModel.SqlSetOnlineStatus(iColumnValue);
                            break;
                        case nameof(MIdea.MobileOnlineStatus):
                            aTargetModel.SqlSetMobileOnlineStatus(iColumnValue);
                            break;
                        case nameof(MIdea.LocalStatus):
                            aTargetModel.SqlSetLocalStatus(iColumnValue);
                            break;
                        case nameof(MIdea.Tag):
                            aTargetModel.SqlSetTag(iColumnValue);
                            break;
                        case nameof(MIdea.TagBak):
                            aTargetModel.SqlSetTagBak(iColumnValue);
                            break;
                        case nameof(MIdea.Title):
                            aTargetModel.SqlSetTitle(iColumnValue);
                            break;
                        case nameof(MIdea.TitleBak):
                            aTargetModel.SqlSetTitleBak(iColumnValue);
                            break;
                        case nameof(MIdea.Desc1):
                            aTargetModel.SqlSetDesc1(iColumnValue);
                            break;
                        case nameof(MIdea.Desc1Bak):
                            aTargetModel.SqlSetDesc1Bak(iColumnValue);
                            break;
                        case nameof(MIdea.Desc2):
                            aTargetModel.SqlSetDesc2(iColumnValue);
                            break;
                        case nameof(MIdea.Desc2Bak):
                            aTargetModel.SqlSetDesc2Bak(iColumnValue);
                            break;
                        case nameof(MIdea.MobileVisitUrl):
                            aTargetModel.SqlSetMobileVisitUrl(iColumnValue);
                            break;
                        case nameof(MIdea.MobileVisitUrlBak):
                            aTargetModel.SqlSetMobileVisitUrlBak(iColumnValue);
                            break;
                        case nameof(MIdea.VisitUrl):
                            aTargetModel.SqlSetVisitUrl(iColumnValue);
                            break;
                        case nameof(MIdea.VisitUrlBak):
                            aTargetModel.SqlSetVisitUrlBak(iColumnValue);
                            break;
                        case nameof(MIdea.MobileShowUrl):
                            aTargetModel.SqlSetMobileShowUrl(iColumnValue);
                            break;
                        case nameof(MIdea.MobileShowUrlBak):
                            aTargetModel.SqlSetMobileShowUrlBak(iColumnValue);
                            break;
                        case nameof(MIdea.ShowUrl):
                            aTargetModel.SqlSetShowUrl(iColumnValue);
                            break;
                        case nameof(MIdea.ShowUrlBak):
                            aTargetModel.SqlSetShowUrlBak(iColumnValue);
                            break;
                        case nameof(MIdea.Pause):
                            aTargetModel.SqlSetPause(iColumnValue);
                            break;
                        case nameof(MIdea.PauseBak):
                            aTargetModel.SqlSetPauseBak(iColumnValue);
                            break;
                        case nameof(MIdea.Repeat):
                            aTargetModel.SqlSetRepeat(iColumnValue);
                            break;
                        case nameof(MIdea.RepeatBak):
                            aTargetModel.SqlSetRepeatBak(iColumnValue);
                            break;
                        case nameof(MIdea.LastUpdateTime):
                            aTargetModel.SqlSetLastUpdateTime(iColumnValue);
                            break;
                        case nameof(MIdea.IsMedical):
                            aTargetModel.SqlSetIsMedical(iColumnValue);
                            break;
                        case nameof(MIdea.IsMedicalBak):
                            aTargetModel.SqlSetIsMedicalBak(iColumnValue);
                            break;
                        // A column name with no matching property has already been read by the
                        // indexer above, so it must exist in the reader, and its value is then
                        // dropped without any error.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown.
                ServiceLocator.GetLogParent().Print.Error(ex);
                // A bare throw keeps the original stack trace for the caller, after the error has
                // been logged.
                throw;
            }
        }
        #endregion
        #region SetAddDefaultBase
        /// <summary>
        /// 设置新增实体的默认值
        /// </summary>
        /// <param name="aKey">数据库键</param>
        /// <param name="aSource">类实体</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MIdea aSource)
        {
            // Failures are logged and swallowed, leaving the defaults
            // partly applied.
            try
            {
                // With a null model nothing is generated, so GuidFactory is never called.
                if (aSource == null)
                {
                    return;
                }
                // Any UUID the model already held is overwritten with the value GuidFactory
                // returns for aKey. Because this is the first assignment, a failure here leaves
                // every field unchanged.
                aSource.UUID = GuidFactory.GetGuid(aKey);
                // Only the fields assigned in this block are reset. Plan and group keys, Title,
                // Desc1 and Desc2, the URLs, Repeat, IsMedical and the Bak copies not named here
                // keep whatever the caller set.
                aSource.ID = 0;
                aSource.ConflictsStatus = EConflictsStatus.Default;
                aSource.RepeatStatus = 0;
                aSource.OnlineStatus = EOnlineStatus.None;
                aSource.MobileOnlineStatus = EOnlineStatus.None;
                // LocalStatus is set to an empty string, not null.
                aSource.LocalStatus = string.Empty;
                aSource.Tag = ETagType.Default;
                // Tag and TagBak get the same value, so a new model starts with its field and its
                // Bak counterpart equal. Pause and PauseBak are set the same way just below.
                aSource.TagBak = ETagType.Default;
                aSource.Pause = EPause.enable;
                aSource.PauseBak = EPause.enable;
                // DateTime.Now gives local time, not UTC, so comparisons with LastUpdateTime
                // values read from the database depend on how those were stored.
                aSource.LastUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                // The caller gets no signal that the defaults failed. For example, if an
                // assignment in the middle throws, the fields before it are reset and the ones
                // after it keep their old values, and the method still returns normally.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
    }
}
