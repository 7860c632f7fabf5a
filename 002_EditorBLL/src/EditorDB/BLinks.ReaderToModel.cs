/*
 * Copies the current row of a DbDataReader into an MLinks model by passing each column's raw value
 * to the model's matching SqlSet setter. ReaderToModel has two modes, chosen by aColumns. With no
 * column list it reads a fixed set of JW_Links columns in a set order. With a list it reads only
 * the named columns, in the caller's order. The caller must have the reader on a row; the method
 * never calls Read or moves the reader, and any failure goes to the logger from ServiceLocator
 * before it propagates.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

using Bootstrap2;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.DalInterface;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        /// <summary>
        /// NoInlining keeps this method out of its callers' bodies, so it stays a distinct frame in
        /// stack traces such as the one logged in the catch block. The method returns nothing. It
        /// fills aTargetModel in place through its setters, so the caller keeps using the object it
        /// passed in. Fields the chosen mode does not touch keep whatever values the model already
        /// held.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReaderToModel(DbDataReader aReader,MLinks aTargetModel, params SqlColumn[] aColumns)
        {
            try
            {
                // A null model ends the call at once. Nothing is read from aReader, nothing is
                // logged and no exception is raised, so the caller gets the same silent return as
                // after a successful fill.
                if (aTargetModel == null)
                {
                    return;
                }

                // Both a null array and an empty one take the full path. Calling ReaderToModel(r,
                // m) with no columns passes an empty params array. Calling ReaderToModel(r, m,
                // null) binds the null literal to the array itself, so aColumns is null. Both
                // cases read every column below.
                if (aColumns==null || aColumns.Length==0)
                {
                    // Fields are set one at a time in this order. If a read throws on, say, the
                    // tenth column, the first nine setters have already run and the model is left
                    // partly filled, and the failure is logged and rethrown.
                    aTargetModel.SqlSetUUID(aReader[JW_Links.UUID]);
                    // Each read uses the reader's string indexer with a JW_Links name, so the
                    // result set may list these columns in any order but must contain every one of
                    // them. A query that leaves one out throws at that read, and the setters for
                    // the columns after it never run.
                    aTargetModel.SqlSetID(aReader[JW_Links.ID]);
                    aTargetModel.SqlSetPlanUUID(aReader[JW_Links.PlanUUID]);
                    aTargetModel.SqlSetPlanID(aReader[JW_Links.PlanID]);
                    aTargetModel.SqlSetGroupUUID(aReader[JW_Links.GroupUUID]);
                    aTargetModel.SqlSetGroupID(aReader[JW_Links.GroupID]);
                    // A SQL NULL arrives from the indexer as DBNull.Value, not as a C# null. Each
                    // setter receives that object unchanged, and turning it into a model value is
                    // left to the setter.
                    aTargetModel.SqlSetConflictsStatus(aReader[JW_Links.ConflictsStatus]);
                    aTargetModel.SqlSetRepeatStatus(aReader[JW_Links.RepeatStatus]);
                    aTargetModel.SqlSetOnlineStatus(aReader[JW_Links.OnlineStatus]);
                    aTargetModel.SqlSetLocalStatus(aReader[JW_Links.LocalStatus]);
                    aTargetModel.SqlSetTag(aReader[JW_Links.Tag]);
                    aTargetModel.SqlSetTagBak(aReader[JW_Links.TagBak]);
                    aTargetModel.SqlSetPause(aReader[JW_Links.Pause]);
                    aTargetModel.SqlSetPauseBak(aReader[JW_Links.PauseBak]);
                    aTargetModel.SqlSetRepeat(aReader[JW_Links.Repeat]);
                    aTargetModel.SqlSetRepeatBak(aReader[JW_Links.RepeatBak]);
                    // From here the same six setters repeat for indices 1 through 10: Dece, Text
                    // and Url, each followed by its Bak twin. Adding an eleventh group means
                    // adding six lines here and six matching cases in the switch below. If either
                    // side is missed, the two modes fill different sets of fields.
                    aTargetModel.SqlSetDece1(aReader[JW_Links.Dece1]);
                    aTargetModel.SqlSetDece1Bak(aReader[JW_Links.Dece1Bak]);
                    aTargetModel.SqlSetText1(aReader[JW_Links.Text1]);
                    aTargetModel.SqlSetText1Bak(aReader[JW_Links.Text1Bak]);
                    aTargetModel.SqlSetUrl1(aReader[JW_Links.Url1]);
                    aTargetModel.SqlSetUrl1Bak(aReader[JW_Links.Url1Bak]);
                    aTargetModel.SqlSetDece2(aReader[JW_Links.Dece2]);
                    aTargetModel.SqlSetDece2Bak(aReader[JW_Links.Dece2Bak]);
                    aTargetModel.SqlSetText2(aReader[JW_Links.Text2]);
                    aTargetModel.SqlSetText2Bak(aReader[JW_Links.Text2Bak]);
                    aTargetModel.SqlSetUrl2(aReader[JW_Links.Url2]);
                    aTargetModel.SqlSetUrl2Bak(aReader[JW_Links.Url2Bak]);
                    aTargetModel.SqlSetDece3(aReader[JW_Links.Dece3]);
                    aTargetModel.SqlSetDece3Bak(aReader[JW_Links.Dece3Bak]);
                    aTargetModel.SqlSetText3(aReader[JW_Links.Text3]);
                    aTargetModel.SqlSetText3Bak(aReader[JW_Links.Text3Bak]);
                    aTargetModel.SqlSetUrl3(aReader[JW_Links.Url3]);
                    aTargetModel.SqlSetUrl3Bak(aReader[JW_Links.Url3Bak]);
                    aTargetModel.SqlSetDece4(aReader[JW_Links.Dece4]);
                    aTargetModel.SqlSetDece4Bak(aReader[JW_Links.Dece4Bak]);
                    aTargetModel.SqlSetText4(aReader[JW_Links.Text4]);
                    aTargetModel.SqlSetText4Bak(aReader[JW_Links.Text4Bak]);
                    aTargetModel.SqlSetUrl4(aReader[JW_Links.Url4]);
                    aTargetModel.SqlSetUrl4Bak(aReader[JW_Links.Url4Bak]);
                    aTargetModel.SqlSetDece5(aReader[JW_Links.Dece5]);
                    aTargetModel.SqlSetDece5Bak(aReader[JW_Links.Dece5Bak]);
                    aTargetModel.SqlSetText5(aReader[JW_Links.Text5]);
                    aTargetModel.SqlSetText5Bak(aReader[JW_Links.Text5Bak]);
                    aTargetModel.SqlSetUrl5(aReader[JW_Links.Url5]);
                    aTargetModel.SqlSetUrl5Bak(aReader[JW_Links.Url5Bak]);
                    aTargetModel.SqlSetDece6(aReader[JW_Links.Dece6]);
                    aTargetModel.SqlSetDece6Bak(aReader[JW_Links.Dece6Bak]);
                    aTargetModel.SqlSetText6(aReader[JW_Links.Text6]);
                    aTargetModel.SqlSetText6Bak(aReader[JW_Links.Text6Bak]);
                    aTargetModel.SqlSetUrl6(aReader[JW_Links.Url6]);
                    aTargetModel.SqlSetUrl6Bak(aReader[JW_Links.Url6Bak]);
                    aTargetModel.SqlSetDece7(aReader[JW_Links.Dece7]);
                    aTargetModel.SqlSetDece7Bak(aReader[JW_Links.Dece7Bak]);
                    aTargetModel.SqlSetText7(aReader[JW_Links.Text7]);
                    aTargetModel.SqlSetText7Bak(aReader[JW_Links.Text7Bak]);
                    aTargetModel.SqlSetUrl7(aReader[JW_Links.Url7]);
                    aTargetModel.SqlSetUrl7Bak(aReader[JW_Links.Url7Bak]);
                    aTargetModel.SqlSetDece8(aReader[JW_Links.Dece8]);
                    aTargetModel.SqlSetDece8Bak(aReader[JW_Links.Dece8Bak]);
                    aTargetModel.SqlSetText8(aReader[JW_Links.Text8]);
                    aTargetModel.SqlSetText8Bak(aReader[JW_Links.Text8Bak]);
                    aTargetModel.SqlSetUrl8(aReader[JW_Links.Url8]);
                    aTargetModel.SqlSetUrl8Bak(aReader[JW_Links.Url8Bak]);
                    aTargetModel.SqlSetDece9(aReader[JW_Links.Dece9]);
                    aTargetModel.SqlSetDece9Bak(aReader[JW_Links.Dece9Bak]);
                    aTargetModel.SqlSetText9(aReader[JW_Links.Text9]);
                    aTargetModel.SqlSetText9Bak(aReader[JW_Links.Text9Bak]);
                    aTargetModel.SqlSetUrl9(aReader[JW_Links.Url9]);
                    aTargetModel.SqlSetUrl9Bak(aReader[JW_Links.Url9Bak]);
                    aTargetModel.SqlSetDece10(aReader[JW_Links.Dece10]);
                    aTargetModel.SqlSetDece10Bak(aReader[JW_Links.Dece10Bak]);
                    aTargetModel.SqlSetText10(aReader[JW_Links.Text10]);
                    aTargetModel.SqlSetText10Bak(aReader[JW_Links.Text10Bak]);
                    aTargetModel.SqlSetUrl10(aReader[JW_Links.Url10]);
                    aTargetModel.SqlSetUrl10Bak(aReader[JW_Links.Url10Bak]);
                    // Cause and LastUpdateTime close the fixed list, so on this path
                    // LastUpdateTime is the last field written. Any new column must be added here
                    // and as a case in the switch, or only one mode will set it.
                    aTargetModel.SqlSetCause(aReader[JW_Links.Cause]);
                    aTargetModel.SqlSetLastUpdateTime(aReader[JW_Links.LastUpdateTime]);
                }
                else
                {
                    // Columns are handled in the order the caller gives, not in the fixed order
                    // above. For example, {Tag, ID} reads and sets Tag first, then ID, and leaves
                    // all other fields as they were. A null element throws at itColumn.ColumnName,
                    // after the setters for earlier elements have already run. A column listed
                    // twice is read twice and its setter is called twice with the same value.
                    foreach (SqlColumn itColumn in aColumns)
                    {
                        // Declared inside the loop, so each column starts fresh and no value
                        // carries over from the previous iteration.
                        object itValue = null;

                        // The read happens before the switch and does not depend on whether any
                        // case matches. A name the result set lacks therefore throws here, even if
                        // it is a name this method would otherwise ignore.
                        itValue = aReader[itColumn.ColumnName];

                        // A C# string switch compares with ordinal, case-sensitive equality. A
                        // ColumnName that differs from a JW_Links name only in letter case matches
                        // no case, so its value is read above and then dropped.
                        switch (itColumn.ColumnName)
                        {
                            // Case labels must be compile-time constants, so every JW_Links name
                            // used here is a const string. Each case passes the value it read to
                            // exactly one setter and then leaves the switch.
                            case JW_Links.UUID:
                                aTargetModel.SqlSetUUID(itValue);
                                break;
                            case JW_Links.ID:
                                aTargetModel.SqlSetID(itValue);
                                break;
                            case JW_Links.PlanUUID:
                                aTargetModel.SqlSetPlanUUID(itValue);
                                break;
                            case JW_Links.PlanID:
                                aTargetModel.SqlSetPlanID(itValue);
                                break;
                            case JW_Links.GroupUUID:
                                aTargetModel.SqlSetGroupUUID(itValue);
                                break;
                            case JW_Links.GroupID:
                                aTargetModel.SqlSetGroupID(itValue);
                                break;
                            case JW_Links.ConflictsStatus:
                                aTargetModel.SqlSetConflictsStatus(itValue);
                                break;
                            case JW_Links.RepeatStatus:
                                aTargetModel.SqlSetRepeatStatus(itValue);
                                break;
                            case JW_Links.OnlineStatus:
                                aTargetModel.SqlSetOnlineStatus(itValue);
                                break;
                            case JW_Links.LocalStatus:
                                aTargetModel.SqlSetLocalStatus(itValue);
                                break;
                            // Each value column has a separate Bak companion with its own case.
                            // Listing only Tag sets Tag and leaves TagBak untouched, so a caller
                            // that needs both must list both.
                            case JW_Links.Tag:
                                aTargetModel.SqlSetTag(itValue);
                                break;
                            case JW_Links.TagBak:
                                aTargetModel.SqlSetTagBak(itValue);
                                break;
                            case JW_Links.Pause:
                                aTargetModel.SqlSetPause(itValue);
                                break;
                            case JW_Links.PauseBak:                              
                                aTargetModel.SqlSetPauseBak(itValue);
                                break;     
                            case JW_Links.Repeat:
                                aTargetModel.SqlSetRepeat(itValue);
                                break;
                            case JW_Links.RepeatBak:
                                aTargetModel.SqlSetRepeatBak(itValue);
                                break;
                            // The Dece, Text and Url cases for indices 1 through 10 mirror the
                            // six-setter groups of the full path one for one. Each case maps to
                            // the setter with the same suffix.
                            case JW_Links.Dece1:
                                aTargetModel.SqlSetDece1(itValue);
                                break;
                            case JW_Links.Dece1Bak:
                                aTargetModel.SqlSetDece1Bak(itValue);
                                break;
                            case JW_Links.Text1:
                                aTargetModel.SqlSetText1(itValue);
                                break;
                            case JW_Links.Text1Bak:
                                aTargetModel.SqlSetText1Bak(itValue);
                                break;
                            case JW_Links.Url1:
                                aTargetModel.SqlSetUrl1(itValue);
                                break;
                            case JW_Links.Url1Bak:
                                aTargetModel.SqlSetUrl1Bak(itValue);
                                break;
                            case JW_Links.Dece2:
                                aTargetModel.SqlSetDece2(itValue);
                                break;
                            case JW_Links.Dece2Bak:
                                aTargetModel.SqlSetDece2Bak(itValue);
                                break;
                            case JW_Links.Text2:
                                aTargetModel.SqlSetText2(itValue);
                                break;
                            case JW_Links.Text2Bak:
                                aTargetModel.SqlSetText2Bak(itValue);
                                break;
                            case JW_Links.Url2:
                                aTargetModel.SqlSetUrl2(itValue);
                                break;
                            case JW_Links.Url2Bak:
                                aTargetModel.SqlSetUrl2Bak(itValue);
                                break;
                            case JW_Links.Dece3:
                                aTargetModel.SqlSetDece3(itValue);
                                break;
                            case JW_Links.Dece3Bak:
                                aTargetModel.SqlSetDece3Bak(itValue);
                                break;
                            case JW_Links.Text3:
                                aTargetModel.SqlSetText3(itValue);
                                break;
                            case JW_Links.Text3Bak:
                                aTargetModel.SqlSetText3Bak(itValue);
                                break;
                            case JW_Links.Url3:
                                aTargetModel.SqlSetUrl3(itValue);
                                break;
                            case JW_Links.Url3Bak:
                                aTargetModel.SqlSetUrl3Bak(itValue);
                                break;
                            case JW_Links.Dece4:
                                aTargetModel.SqlSetDece4(itValue);
                                break;
                            case JW_Links.Dece4Bak:
                                aTargetModel.SqlSetDece4Bak(itValue);
                                break;
                            case JW_Links.Text4:
                                aTargetModel.SqlSetText4(itValue);
                                break;
                            case JW_Links.Text4Bak:
                                aTargetModel.SqlSetText4Bak(itValue);
                                break;
                            case JW_Links.Url4:
                                aTargetModel.SqlSetUrl4(itValue);
                                break;
                            case JW_Links.Url4Bak:
                                aTargetModel.SqlSetUrl4Bak(itValue);
                                break;
                            case JW_Links.Dece5:
                                aTargetModel.SqlSetDece5(itValue);
                                break;
                            case JW_Links.Dece5Bak:
                                aTargetModel.SqlSetDece5Bak(itValue);
                                break;
                            case JW_Links.Text5:
                                aTargetModel.SqlSetText5(itValue);
                                break;
                            case JW_Links.Text5Bak:
                                aTargetModel.SqlSetText5Bak(itValue);
                                break;
                            case JW_Links.Url5:
                                aTargetModel.SqlSetUrl5(itValue);
                                break;
                            case JW_Links.Url5Bak:
                                aTargetModel.SqlSetUrl5Bak(itValue);
                                break;
                            case JW_Links.Dece6:
                                aTargetModel.SqlSetDece6(itValue);
                                break;
                            case JW_Links.Dece6Bak:
                                aTargetModel.SqlSetDece6Bak(itValue);
                                break;
                            case JW_Links.Text6:
                                aTargetModel.SqlSetText6(itValue);
                                break;
                            case JW_Links.Text6Bak:
                                aTargetModel.SqlSetText6Bak(itValue);
                                break;
                            case JW_Links.Url6:
                                aTargetModel.SqlSetUrl6(itValue);
                                break;
                            case JW_Links.Url6Bak:
                                aTargetModel.SqlSetUrl6Bak(itValue);
                                break;
                            case JW_Links.Dece7:
                                aTargetModel.SqlSetDece7(itValue);
                                break;
                            case JW_Links.Dece7Bak:
                                aTargetModel.SqlSetDece7Bak(itValue);
                                break;
                            case JW_Links.Text7:
                                aTargetModel.SqlSetText7(itValue);
                                break;
                            case JW_Links.Text7Bak:
                                aTargetModel.SqlSetText7Bak(itValue);
                                break;
                            case JW_Links.Url7:
                                aTargetModel.SqlSetUrl7(itValue);
                                break;
                            case JW_Links.Url7Bak:
                                aTargetModel.SqlSetUrl7Bak(itValue);
                                break;
                            case JW_Links.Dece8:
                                aTargetModel.SqlSetDece8(itValue);
                                break;
                            case JW_Links.Dece8Bak:
                                aTargetModel.SqlSetDece8Bak(itValue);
                                break;
                            case JW_Links.Text8:
                                aTargetModel.SqlSetText8(itValue);
                                break;
                            case JW_Links.Text8Bak:
                                aTargetModel.SqlSetText8Bak(itValue);
                                break;
                            case JW_Links.Url8:
                                aTargetModel.SqlSetUrl8(itValue);
                                break;
                            case JW_Links.Url8Bak:
                                aTargetModel.SqlSetUrl8Bak(itValue);
                                break;
                            case JW_Links.Dece9:
                                aTargetModel.SqlSetDece9(itValue);
                                break;
                            case JW_Links.Dece9Bak:
                                aTargetModel.SqlSetDece9Bak(itValue);
                                break;
                            case JW_Links.Text9:
                                aTargetModel.SqlSetText9(itValue);
                                break;
                            case JW_Links.Text9Bak:
                                aTargetModel.SqlSetText9Bak(itValue);
                                break;
                            case JW_Links.Url9:
                                aTargetModel.SqlSetUrl9(itValue);
                                break;
                            case JW_Links.Url9Bak:
                                aTargetModel.SqlSetUrl9Bak(itValue);
                                break;
                            case JW_Links.Dece10:
                                aTargetModel.SqlSetDece10(itValue);
                                break;
                            case JW_Links.Dece10Bak:
                                aTargetModel.SqlSetDece10Bak(itValue);
                                break;
                            case JW_Links.Text10:
                                aTargetModel.SqlSetText10(itValue);
                                break;
                            case JW_Links.Text10Bak:
                                aTargetModel.SqlSetText10Bak(itValue);
                                break;
                            case JW_Links.Url10:
                                aTargetModel.SqlSetUrl10(itValue);
                                break;
                            case JW_Links.Url10Bak:
                                aTargetModel.SqlSetUrl10Bak(itValue);
                                break;
                            // Cause and LastUpdateTime are matched like any other name. Unlike the
                            // full path, LastUpdateTime is set only if the caller lists it, and
                            // only at the position where it appears in aColumns.
                            case JW_Links.Cause: 
                                aTargetModel.SqlSetCause(itValue);
                                break;
                            // The switch has no default branch. A column name outside this set is
                            // read from the reader and then ignored, with no error and no log
                            // entry.
                            case JW_Links.LastUpdateTime:
                                aTargetModel.SqlSetLastUpdateTime(itValue);
                                break;

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Every exception is logged here and then rethrown, so a caller can tell a full
                // fill from a partial one. The model keeps whatever was set
                // before the throw. A null reader, or one not placed on a row, shows up as
                // this log entry and the rethrown exception.
                ServiceLocator.GetLogParent().Print.Error(ex);
                // A bare throw rethrows the caught exception with its original stack trace.
                // Replacing it with a throw of ex would reset the trace to this line.
                throw;
            }
        }
    }
}
