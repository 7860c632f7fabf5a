using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

using Bootstrap2;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.DalInterface;
using Editor.Domain.TSQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        /// <summary>
        /// Copies the current row of aReader into aTargetModel, either every stored link column or
        /// only the columns named in aColumns. The caller must already have moved the reader onto a
        /// row, because this method never calls Read. Each setter gets the raw cell object
        /// unconverted, which is DBNull.Value for a NULL cell. NoInlining keeps the JIT from
        /// merging this method into a caller, so it stays a frame of its own in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReaderToModel(DbDataReader aReader,MLinks aTargetModel, params SqlColumn[] aColumns)
        {
            try
            {
                // A null target returns before the reader is touched, so nothing is read and
                // nothing is logged.
                if (aTargetModel == null)
                {
                    return;
                }

                // A null array and a call with no column arguments both land here, because params
                // turns no arguments into an empty array. Both read all 78 columns, so the query
                // behind the reader must select every one of them.
                if (aColumns==null || aColumns.Length==0)
                {
                    // Fields are set one at a time in this order. If a read throws on, say, the
                    // tenth column, the first nine setters have already run and the model is left
                    // partly filled, with the failure only logged.
                    aTargetModel.SqlSetUUID(aReader[JW_Links.FIELD_UUID]);
                    aTargetModel.SqlSetID(aReader[JW_Links.FIELD_ID]);
                    aTargetModel.SqlSetPlanUUID(aReader[JW_Links.FIELD_PLAN_UUID]);
                    aTargetModel.SqlSetPlanID(aReader[JW_Links.FIELD_PLAN_ID]);
                    aTargetModel.SqlSetGroupUUID(aReader[JW_Links.FIELD_GROUP_UUID]);
                    aTargetModel.SqlSetGroupID(aReader[JW_Links.FIELD_GROUP_ID]);
                    aTargetModel.SqlSetConflictsStatus(aReader[JW_Links.FIELD_CONFLICTS_STATUS]);
                    aTargetModel.SqlSetRepeatStatus(aReader[JW_Links.FIELD_REPEAT_STATUS]);
                    aTargetModel.SqlSetOnlineStatus(aReader[JW_Links.FIELD_ONLINE_STATUS]);
                    aTargetModel.SqlSetLocalStatus(aReader[JW_Links.FIELD_LOCAL_STATUS]);
                    aTargetModel.SqlSetTag(aReader[JW_Links.FIELD_TAG]);
                    aTargetModel.SqlSetTagBak(aReader[JW_Links.FIELD_TAG_BAK]);
                    aTargetModel.SqlSetPause(aReader[JW_Links.FIELD_PAUSE]);
                    aTargetModel.SqlSetPauseBak(aReader[JW_Links.FIELD_PAUSE_BAK]);
                    aTargetModel.SqlSetRepeat(aReader[JW_Links.FIELD_REPEAT]);
                    aTargetModel.SqlSetRepeatBak(aReader[JW_Links.FIELD_REPEAT_BAK]);
                    // Slots 1 to 10 each carry six columns, the Dece, Text and Url values and
                    // their Bak copies. That makes 60 of the 78 columns read in this branch.
                    aTargetModel.SqlSetDece1(aReader[JW_Links.FIELD_DECE1]);
                    aTargetModel.SqlSetDece1Bak(aReader[JW_Links.FIELD_DECE1_BAK]);
                    aTargetModel.SqlSetText1(aReader[JW_Links.FIELD_TEXT1]);
                    aTargetModel.SqlSetText1Bak(aReader[JW_Links.FIELD_TEXT1_BAK]);
                    aTargetModel.SqlSetUrl1(aReader[JW_Links.FIELD_URL1]);
                    aTargetModel.SqlSetUrl1Bak(aReader[JW_Links.FIELD_URL1_BAK]);
                    aTargetModel.SqlSetDece2(aReader[JW_Links.FIELD_DECE2]);
                    aTargetModel.SqlSetDece2Bak(aReader[JW_Links.FIELD_DECE2_BAK]);
                    aTargetModel.SqlSetText2(aReader[JW_Links.FIELD_TEXT2]);
                    aTargetModel.SqlSetText2Bak(aReader[JW_Links.FIELD_TEXT2_BAK]);
                    aTargetModel.SqlSetUrl2(aReader[JW_Links.FIELD_URL2]);
                    aTargetModel.SqlSetUrl2Bak(aReader[JW_Links.FIELD_URL2_BAK]);
                    aTargetModel.SqlSetDece3(aReader[JW_Links.FIELD_DECE3]);
                    aTargetModel.SqlSetDece3Bak(aReader[JW_Links.FIELD_DECE3_BAK]);
                    aTargetModel.SqlSetText3(aReader[JW_Links.FIELD_TEXT3]);
                    aTargetModel.SqlSetText3Bak(aReader[JW_Links.FIELD_TEXT3_BAK]);
                    aTargetModel.SqlSetUrl3(aReader[JW_Links.FIELD_URL3]);
                    aTargetModel.SqlSetUrl3Bak(aReader[JW_Links.FIELD_URL3_BAK]);
                    aTargetModel.SqlSetDece4(aReader[JW_Links.FIELD_DECE4]);
                    aTargetModel.SqlSetDece4Bak(aReader[JW_Links.FIELD_DECE4_BAK]);
                    aTargetModel.SqlSetText4(aReader[JW_Links.FIELD_TEXT4]);
                    aTargetModel.SqlSetText4Bak(aReader[JW_Links.FIELD_TEXT4_BAK]);
                    aTargetModel.SqlSetUrl4(aReader[JW_Links.FIELD_URL4]);
                    aTargetModel.SqlSetUrl4Bak(aReader[JW_Links.FIELD_URL4_BAK]);
                    aTargetModel.SqlSetDece5(aReader[JW_Links.FIELD_DECE5]);
                    aTargetModel.SqlSetDece5Bak(aReader[JW_Links.FIELD_DECE5_BAK]);
                    aTargetModel.SqlSetText5(aReader[JW_Links.FIELD_TEXT5]);
                    aTargetModel.SqlSetText5Bak(aReader[JW_Links.FIELD_TEXT5_BAK]);
                    aTargetModel.SqlSetUrl5(aReader[JW_Links.FIELD_URL5]);
                    aTargetModel.SqlSetUrl5Bak(aReader[JW_Links.FIELD_URL5_BAK]);
                    aTargetModel.SqlSetDece6(aReader[JW_Links.FIELD_DECE6]);
                    aTargetModel.SqlSetDece6Bak(aReader[JW_Links.FIELD_DECE6_BAK]);
                    aTargetModel.SqlSetText6(aReader[JW_Links.FIELD_TEXT6]);
                    aTargetModel.SqlSetText6Bak(aReader[JW_Links.FIELD_TEXT6_BAK]);
                    aTargetModel.SqlSetUrl6(aReader[JW_Links.FIELD_URL6]);
                    aTargetModel.SqlSetUrl6Bak(aReader[JW_Links.FIELD_URL6_BAK]);
                    aTargetModel.SqlSetDece7(aReader[JW_Links.FIELD_DECE7]);
                    aTargetModel.SqlSetDece7Bak(aReader[JW_Links.FIELD_DECE7_BAK]);
                    aTargetModel.SqlSetText7(aReader[JW_Links.FIELD_TEXT7]);
                    aTargetModel.SqlSetText7Bak(aReader[JW_Links.FIELD_TEXT7_BAK]);
                    aTargetModel.SqlSetUrl7(aReader[JW_Links.FIELD_URL7]);
                    aTargetModel.SqlSetUrl7Bak(aReader[JW_Links.FIELD_URL7_BAK]);
                    aTargetModel.SqlSetDece8(aReader[JW_Links.FIELD_DECE8]);
                    aTargetModel.SqlSetDece8Bak(aReader[JW_Links.FIELD_DECE8_BAK]);
                    aTargetModel.SqlSetText8(aReader[JW_Links.FIELD_TEXT8]);
                    aTargetModel.SqlSetText8Bak(aReader[JW_Links.FIELD_TEXT8_BAK]);
                    aTargetModel.SqlSetUrl8(aReader[JW_Links.FIELD_URL8]);
                    aTargetModel.SqlSetUrl8Bak(aReader[JW_Links.FIELD_URL8_BAK]);
                    aTargetModel.SqlSetDece9(aReader[JW_Links.FIELD_DECE9]);
                    aTargetModel.SqlSetDece9Bak(aReader[JW_Links.FIELD_DECE9_BAK]);
                    aTargetModel.SqlSetText9(aReader[JW_Links.FIELD_TEXT9]);
                    aTargetModel.SqlSetText9Bak(aReader[JW_Links.FIELD_TEXT9_BAK]);
                    aTargetModel.SqlSetUrl9(aReader[JW_Links.FIELD_URL9]);
                    aTargetModel.SqlSetUrl9Bak(aReader[JW_Links.FIELD_URL9_BAK]);
                    aTargetModel.SqlSetDece10(aReader[JW_Links.FIELD_DECE10]);
                    aTargetModel.SqlSetDece10Bak(aReader[JW_Links.FIELD_DECE10_BAK]);
                    aTargetModel.SqlSetText10(aReader[JW_Links.FIELD_TEXT10]);
                    aTargetModel.SqlSetText10Bak(aReader[JW_Links.FIELD_TEXT10_BAK]);
                    aTargetModel.SqlSetUrl10(aReader[JW_Links.FIELD_URL10]);
                    aTargetModel.SqlSetUrl10Bak(aReader[JW_Links.FIELD_URL10_BAK]);
                    aTargetModel.SqlSetCause(aReader[JW_Links.FIELD_CAUSE]);
                    aTargetModel.SqlSetLastUpdateTime(aReader[JW_Links.FIELD_LAST_UPDATE_TIME]);
                }
                else
                {
                    // The order of aColumns sets the order of the setter calls. A column listed
                    // twice is read twice, and its setter runs twice with the same value.
                    foreach (SqlColumn itColumn in aColumns)
                    {
                        object itValue = null;

                        // The value is read before the switch looks at the name. A requested
                        // column that the reader does not return throws here even when no case
                        // would use it, and the remaining columns in the list are skipped. A name
                        // that the reader has but no case lists is read and then dropped.
                        itValue = aReader[itColumn.ColumnName];

                        // A string switch compares by ordinal equality, case included, so a column
                        // name that differs from the constants only in case reaches no setter.
                        // Case labels must be constants, so every JW_Links field used here is a
                        // const. A new field needs both a case here and a line in the full branch
                        // above, or the two paths fill different sets.
                        switch (itColumn.ColumnName)
                        {
                            case JW_Links.FIELD_UUID:
                                aTargetModel.SqlSetUUID(itValue);
                                break;
                            case JW_Links.FIELD_ID:
                                aTargetModel.SqlSetID(itValue);
                                break;
                            case JW_Links.FIELD_PLAN_UUID:
                                aTargetModel.SqlSetPlanUUID(itValue);
                                break;
                            case JW_Links.FIELD_PLAN_ID:
                                aTargetModel.SqlSetPlanID(itValue);
                                break;
                            case JW_Links.FIELD_GROUP_UUID:
                                aTargetModel.SqlSetGroupUUID(itValue);
                                break;
                            case JW_Links.FIELD_GROUP_ID:
                                aTargetModel.SqlSetGroupID(itValue);
                                break;
                            case JW_Links.FIELD_CONFLICTS_STATUS:
                                aTargetModel.SqlSetConflictsStatus(itValue);
                                break;
                            case JW_Links.FIELD_REPEAT_STATUS:
                                aTargetModel.SqlSetRepeatStatus(itValue);
                                break;
                            case JW_Links.FIELD_ONLINE_STATUS:
                                aTargetModel.SqlSetOnlineStatus(itValue);
                                break;
                            case JW_Links.FIELD_LOCAL_STATUS:
                                aTargetModel.SqlSetLocalStatus(itValue);
                                break;
                            case JW_Links.FIELD_TAG:
                                aTargetModel.SqlSetTag(itValue);
                                break;
                            case JW_Links.FIELD_TAG_BAK:
                                aTargetModel.SqlSetTagBak(itValue);
                                break;
                            case JW_Links.FIELD_PAUSE:
                                aTargetModel.SqlSetPause(itValue);
                                break;
                            case JW_Links.FIELD_PAUSE_BAK:                              
                                aTargetModel.SqlSetPauseBak(itValue);
                                break;     
                            case JW_Links.FIELD_REPEAT:
                                aTargetModel.SqlSetRepeat(itValue);
                                break;
                            case JW_Links.FIELD_REPEAT_BAK:
                                aTargetModel.SqlSetRepeatBak(itValue);
                                break;
                            case JW_Links.FIELD_DECE1:
                                aTargetModel.SqlSetDece1(itValue);
                                break;
                            case JW_Links.FIELD_DECE1_BAK:
                                aTargetModel.SqlSetDece1Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT1:
                                aTargetModel.SqlSetText1(itValue);
                                break;
                            case JW_Links.FIELD_TEXT1_BAK:
                                aTargetModel.SqlSetText1Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL1:
                                aTargetModel.SqlSetUrl1(itValue);
                                break;
                            case JW_Links.FIELD_URL1_BAK:
                                aTargetModel.SqlSetUrl1Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE2:
                                aTargetModel.SqlSetDece2(itValue);
                                break;
                            case JW_Links.FIELD_DECE2_BAK:
                                aTargetModel.SqlSetDece2Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT2:
                                aTargetModel.SqlSetText2(itValue);
                                break;
                            case JW_Links.FIELD_TEXT2_BAK:
                                aTargetModel.SqlSetText2Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL2:
                                aTargetModel.SqlSetUrl2(itValue);
                                break;
                            case JW_Links.FIELD_URL2_BAK:
                                aTargetModel.SqlSetUrl2Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE3:
                                aTargetModel.SqlSetDece3(itValue);
                                break;
                            case JW_Links.FIELD_DECE3_BAK:
                                aTargetModel.SqlSetDece3Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT3:
                                aTargetModel.SqlSetText3(itValue);
                                break;
                            case JW_Links.FIELD_TEXT3_BAK:
                                aTargetModel.SqlSetText3Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL3:
                                aTargetModel.SqlSetUrl3(itValue);
                                break;
                            case JW_Links.FIELD_URL3_BAK:
                                aTargetModel.SqlSetUrl3Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE4:
                                aTargetModel.SqlSetDece4(itValue);
                                break;
                            case JW_Links.FIELD_DECE4_BAK:
                                aTargetModel.SqlSetDece4Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT4:
                                aTargetModel.SqlSetText4(itValue);
                                break;
                            case JW_Links.FIELD_TEXT4_BAK:
                                aTargetModel.SqlSetText4Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL4:
                                aTargetModel.SqlSetUrl4(itValue);
                                break;
                            case JW_Links.FIELD_URL4_BAK:
                                aTargetModel.SqlSetUrl4Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE5:
                                aTargetModel.SqlSetDece5(itValue);
                                break;
                            case JW_Links.FIELD_DECE5_BAK:
                                aTargetModel.SqlSetDece5Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT5:
                                aTargetModel.SqlSetText5(itValue);
                                break;
                            case JW_Links.FIELD_TEXT5_BAK:
                                aTargetModel.SqlSetText5Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL5:
                                aTargetModel.SqlSetUrl5(itValue);
                                break;
                            case JW_Links.FIELD_URL5_BAK:
                                aTargetModel.SqlSetUrl5Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE6:
                                aTargetModel.SqlSetDece6(itValue);
                                break;
                            case JW_Links.FIELD_DECE6_BAK:
                                aTargetModel.SqlSetDece6Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT6:
                                aTargetModel.SqlSetText6(itValue);
                                break;
                            case JW_Links.FIELD_TEXT6_BAK:
                                aTargetModel.SqlSetText6Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL6:
                                aTargetModel.SqlSetUrl6(itValue);
                                break;
                            case JW_Links.FIELD_URL6_BAK:
                                aTargetModel.SqlSetUrl6Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE7:
                                aTargetModel.SqlSetDece7(itValue);
                                break;
                            case JW_Links.FIELD_DECE7_BAK:
                                aTargetModel.SqlSetDece7Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT7:
                                aTargetModel.SqlSetText7(itValue);
                                break;
                            case JW_Links.FIELD_TEXT7_BAK:
                                aTargetModel.SqlSetText7Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL7:
                                aTargetModel.SqlSetUrl7(itValue);
                                break;
                            case JW_Links.FIELD_URL7_BAK:
                                aTargetModel.SqlSetUrl7Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE8:
                                aTargetModel.SqlSetDece8(itValue);
                                break;
                            case JW_Links.FIELD_DECE8_BAK:
                                aTargetModel.SqlSetDece8Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT8:
                                aTargetModel.SqlSetText8(itValue);
                                break;
                            case JW_Links.FIELD_TEXT8_BAK:
                                aTargetModel.SqlSetText8Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL8:
                                aTargetModel.SqlSetUrl8(itValue);
                                break;
                            case JW_Links.FIELD_URL8_BAK:
                                aTargetModel.SqlSetUrl8Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE9:
                                aTargetModel.SqlSetDece9(itValue);
                                break;
                            case JW_Links.FIELD_DECE9_BAK:
                                aTargetModel.SqlSetDece9Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT9:
                                aTargetModel.SqlSetText9(itValue);
                                break;
                            case JW_Links.FIELD_TEXT9_BAK:
                                aTargetModel.SqlSetText9Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL9:
                                aTargetModel.SqlSetUrl9(itValue);
                                break;
                            case JW_Links.FIELD_URL9_BAK:
                                aTargetModel.SqlSetUrl9Bak(itValue);
                                break;
                            case JW_Links.FIELD_DECE10:
                                aTargetModel.SqlSetDece10(itValue);
                                break;
                            case JW_Links.FIELD_DECE10_BAK:
                                aTargetModel.SqlSetDece10Bak(itValue);
                                break;
                            case JW_Links.FIELD_TEXT10:
                                aTargetModel.SqlSetText10(itValue);
                                break;
                            case JW_Links.FIELD_TEXT10_BAK:
                                aTargetModel.SqlSetText10Bak(itValue);
                                break;
                            case JW_Links.FIELD_URL10:
                                aTargetModel.SqlSetUrl10(itValue);
                                break;
                            case JW_Links.FIELD_URL10_BAK:
                                aTargetModel.SqlSetUrl10Bak(itValue);
                                break;
                            case JW_Links.FIELD_CAUSE: 
                                aTargetModel.SqlSetCause(itValue);
                                break;
                            case JW_Links.FIELD_LAST_UPDATE_TIME:
                                aTargetModel.SqlSetLastUpdateTime(itValue);
                                break;

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Every exception ends here and nothing is rethrown or returned, so a caller
                // cannot tell a full fill from a partial one. The model keeps whatever was set
                // before the throw. A null reader, or one not placed on a row, shows up only as
                // this log entry.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
