/*
 * Copies the current row of a DbDataReader into an existing MMobileShortSublinks instance, so the
 * caller must already have positioned the reader on a row. With no column list it reads every
 * known column by name. With a column list it reads only the listed columns and sends each one to
 * its matching setter through a string switch. Every value goes to the model as a raw object, so
 * type conversion and any DBNull handling are left to the model's SqlSet methods. Any exception is
 * logged through ServiceLocator and then rethrown to the caller.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.Domain;
using Bootstrap2;
using Editor.Domain.SQL.Model;
using Editor.DalSQLite;
using Editor.Domain.EditorDB;
using Editor.DalInterface;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    ///<para>Description       ：  业务逻辑层 -- BMobileShortSublinks .</para>
    /// </summary>
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// 把从数据库读取的Reader转换为模型
        /// </summary>
        /// <param name="aReader">从数据库读取的Reader对象</param>
        public static void ReaderToModel(DbDataReader aReader, MMobileShortSublinks aTargetModel,params SqlColumn[] aColumns)
        {
            // The try covers both paths. An exception from the reader's indexer, such as a column
            // name missing from the result set, therefore reaches the shared catch. So does an
            // exception thrown inside any SqlSet method.
            try
            {
                // A null target makes the whole method a no-op: nothing is read from the reader,
                // nothing is logged, and it returns normally. ReferenceEquals checks for null
                // without going through any == operator the model type might overload.
                if (!object.ReferenceEquals(aTargetModel, null))
                {
                    // Null and an empty array both choose the full copy. A call such as
                    // ReaderToModel(r, m) with no trailing columns passes an empty params array,
                    // so its length of 0 sends it down this path.
                    if (aColumns == null || aColumns.Length == 0 )
                    {
                        // The full path assumes the query selected all 58 columns named below. If
                        // any one is absent, the indexer throws at that column, and the setters
                        // that ran before it have already changed the model. Values are fetched by
                        // name, so their position in the SELECT list does not matter here.
                        aTargetModel.SqlSetUUID(aReader["UUID"]);
                        aTargetModel.SqlSetID(aReader["ID"]);
                        aTargetModel.SqlSetPlanUUID(aReader["PlanUUID"]);
                        aTargetModel.SqlSetPlanID(aReader["PlanID"]);
                        aTargetModel.SqlSetGroupUUID(aReader["GroupUUID"]);
                        aTargetModel.SqlSetGroupID(aReader["GroupID"]);
                        // The four status columns are passed through unchanged. Whatever range or
                        // meaning they have is enforced, if at all, inside the model's setters.
                        aTargetModel.SqlSetConflictsStatus(aReader["ConflictsStatus"]);
                        aTargetModel.SqlSetRepeatStatus(aReader["RepeatStatus"]);
                        aTargetModel.SqlSetOnlineStatus(aReader["OnlineStatus"]);
                        aTargetModel.SqlSetLocalStatus(aReader["LocalStatus"]);
                        // Tag, Pause and Repeat are each followed by a matching Bak column. Both
                        // values of each pair are read from the same row in consecutive calls.
                        aTargetModel.SqlSetTag(aReader["Tag"]);
                        aTargetModel.SqlSetTagBak(aReader["TagBak"]);
                        aTargetModel.SqlSetPause(aReader["Pause"]);
                        aTargetModel.SqlSetPauseBak(aReader["PauseBak"]);
                        aTargetModel.SqlSetRepeat(aReader["Repeat"]);
                        aTargetModel.SqlSetRepeatBak(aReader["RepeatBak"]);
                        // Text1 to Text10 and Url1 to Url10 form ten numbered slots. Each slot
                        // holds four columns: text, text backup, url and url backup. That gives 40
                        // of the 58 columns read on this path.
                        aTargetModel.SqlSetText1(aReader["Text1"]);
                        aTargetModel.SqlSetText1Bak(aReader["Text1Bak"]);
                        aTargetModel.SqlSetUrl1(aReader["Url1"]);
                        aTargetModel.SqlSetUrl1Bak(aReader["Url1Bak"]);
                        aTargetModel.SqlSetText2(aReader["Text2"]);
                        aTargetModel.SqlSetText2Bak(aReader["Text2Bak"]);
                        aTargetModel.SqlSetUrl2(aReader["Url2"]);
                        aTargetModel.SqlSetUrl2Bak(aReader["Url2Bak"]);
                        aTargetModel.SqlSetText3(aReader["Text3"]);
                        aTargetModel.SqlSetText3Bak(aReader["Text3Bak"]);
                        aTargetModel.SqlSetUrl3(aReader["Url3"]);
                        aTargetModel.SqlSetUrl3Bak(aReader["Url3Bak"]);
                        aTargetModel.SqlSetText4(aReader["Text4"]);
                        aTargetModel.SqlSetText4Bak(aReader["Text4Bak"]);
                        aTargetModel.SqlSetUrl4(aReader["Url4"]);
                        aTargetModel.SqlSetUrl4Bak(aReader["Url4Bak"]);
                        aTargetModel.SqlSetText5(aReader["Text5"]);
                        aTargetModel.SqlSetText5Bak(aReader["Text5Bak"]);
                        aTargetModel.SqlSetUrl5(aReader["Url5"]);
                        aTargetModel.SqlSetUrl5Bak(aReader["Url5Bak"]);
                        aTargetModel.SqlSetText6(aReader["Text6"]);
                        aTargetModel.SqlSetText6Bak(aReader["Text6Bak"]);
                        aTargetModel.SqlSetUrl6(aReader["Url6"]);
                        aTargetModel.SqlSetUrl6Bak(aReader["Url6Bak"]);
                        aTargetModel.SqlSetText7(aReader["Text7"]);
                        aTargetModel.SqlSetText7Bak(aReader["Text7Bak"]);
                        aTargetModel.SqlSetUrl7(aReader["Url7"]);
                        aTargetModel.SqlSetUrl7Bak(aReader["Url7Bak"]);
                        aTargetModel.SqlSetText8(aReader["Text8"]);
                        aTargetModel.SqlSetText8Bak(aReader["Text8Bak"]);
                        aTargetModel.SqlSetUrl8(aReader["Url8"]);
                        aTargetModel.SqlSetUrl8Bak(aReader["Url8Bak"]);
                        aTargetModel.SqlSetText9(aReader["Text9"]);
                        aTargetModel.SqlSetText9Bak(aReader["Text9Bak"]);
                        aTargetModel.SqlSetUrl9(aReader["Url9"]);
                        aTargetModel.SqlSetUrl9Bak(aReader["Url9Bak"]);
                        aTargetModel.SqlSetText10(aReader["Text10"]);
                        aTargetModel.SqlSetText10Bak(aReader["Text10Bak"]);
                        aTargetModel.SqlSetUrl10(aReader["Url10"]);
                        aTargetModel.SqlSetUrl10Bak(aReader["Url10Bak"]);
                        aTargetModel.SqlSetCause(aReader["Cause"]);
                        // LastUpdateTime is passed as the raw reader value like every other
                        // column. Parsing it into a date, if any is needed, is the setter's job.
                        aTargetModel.SqlSetLastUpdateTime(aReader["LastUpdateTime"]);
                        // This early return keeps the selective loop below from also running.
                        // Without it the loop would simply be skipped, because the column array is
                        // null or empty here.
                        return;
                    }
                    
                    // Columns are processed in the caller's order. A name listed twice is read and
                    // set twice from the same row, so the model ends with the same value either
                    // way. Only the listed setters run, and all other model fields keep their
                    // previous values.
                    foreach (SqlColumn item in aColumns)
                    {
                        // The null initial value is overwritten on the next line before it is ever
                        // used.
                        object fReadedValue = null;
                        // The value is read before the switch checks the name. So a name the
                        // reader knows but the switch does not is read and then dropped. A name
                        // the reader does not know throws here, even if the switch has a case for
                        // it.
                        fReadedValue = aReader[item.ColumnName];
                        // String switch matching is exact and case-sensitive. A column given as
                        // "uuid" matches no case and sets nothing, even if the reader itself
                        // accepted that spelling and returned a value.
                        switch (item.ColumnName)
                        {
                            // Each case maps one column name to exactly one setter, using the same
                            // names and setters as the full path above. A column added to one path
                            // has to be added to the other, or the two paths will fill the model
                            // differently.
                            case "UUID":
                                aTargetModel.SqlSetUUID(fReadedValue);
                                break;
                            case "ID":
                                aTargetModel.SqlSetID(fReadedValue);
                                break;
                            case "PlanUUID":
                                aTargetModel.SqlSetPlanUUID(fReadedValue);
                                break;
                            case "PlanID":
                                aTargetModel.SqlSetPlanID(fReadedValue);
                                break;
                            case "GroupUUID":
                                aTargetModel.SqlSetGroupUUID(fReadedValue);
                                break;
                            case "GroupID":
                                aTargetModel.SqlSetGroupID(fReadedValue);
                                break;
                            case "ConflictsStatus":
                                aTargetModel.SqlSetConflictsStatus(fReadedValue);
                                break;
                            case "RepeatStatus":
                                aTargetModel.SqlSetRepeatStatus(fReadedValue);
                                break;
                            case "OnlineStatus":
                                aTargetModel.SqlSetOnlineStatus(fReadedValue);
                                break;
                            case "LocalStatus":
                                aTargetModel.SqlSetLocalStatus(fReadedValue);
                                break;
                            case "Tag":
                                aTargetModel.SqlSetTag(fReadedValue);
                                break;
                            case "TagBak":
                                aTargetModel.SqlSetTagBak(fReadedValue);
                                break;
                            case "Pause":
                                aTargetModel.SqlSetPause(fReadedValue);
                                break;
                            case "PauseBak":
                                aTargetModel.SqlSetPauseBak(fReadedValue);
                                break;
                            case "Repeat":
                                aTargetModel.SqlSetRepeat(fReadedValue);
                                break;
                            case "RepeatBak":
                                aTargetModel.SqlSetRepeatBak(fReadedValue);
                                break;
                            // The numbered Text and Url cases follow the same four-per-slot
                            // pattern as the full path. For example, "Url3Bak" reaches only
                            // SqlSetUrl3Bak and leaves Url3 untouched.
                            case "Text1":
                                aTargetModel.SqlSetText1(fReadedValue);
                                break;
                            case "Text1Bak":
                                aTargetModel.SqlSetText1Bak(fReadedValue);
                                break;
                            case "Url1":
                                aTargetModel.SqlSetUrl1(fReadedValue);
                                break;
                            case "Url1Bak":
                                aTargetModel.SqlSetUrl1Bak(fReadedValue);
                                break;
                            case "Text2":
                                aTargetModel.SqlSetText2(fReadedValue);
                                break;
                            case "Text2Bak":
                                aTargetModel.SqlSetText2Bak(fReadedValue);
                                break;
                            case "Url2":
                                aTargetModel.SqlSetUrl2(fReadedValue);
                                break;
                            case "Url2Bak":
                                aTargetModel.SqlSetUrl2Bak(fReadedValue);
                                break;
                            case "Text3":
                                aTargetModel.SqlSetText3(fReadedValue);
                                break;
                            case "Text3Bak":
                                aTargetModel.SqlSetText3Bak(fReadedValue);
                                break;
                            case "Url3":
                                aTargetModel.SqlSetUrl3(fReadedValue);
                                break;
                            case "Url3Bak":
                                aTargetModel.SqlSetUrl3Bak(fReadedValue);
                                break;
                            case "Text4":
                                aTargetModel.SqlSetText4(fReadedValue);
                                break;
                            case "Text4Bak":
                                aTargetModel.SqlSetText4Bak(fReadedValue);
                                break;
                            case "Url4":
                                aTargetModel.SqlSetUrl4(fReadedValue);
                                break;
                            case "Url4Bak":
                                aTargetModel.SqlSetUrl4Bak(fReadedValue);
                                break;
                            case "Text5":
                                aTargetModel.SqlSetText5(fReadedValue);
                                break;
                            case "Text5Bak":
                                aTargetModel.SqlSetText5Bak(fReadedValue);
                                break;
                            case "Url5":
                                aTargetModel.SqlSetUrl5(fReadedValue);
                                break;
                            case "Url5Bak":
                                aTargetModel.SqlSetUrl5Bak(fReadedValue);
                                break;
                            case "Text6":
                                aTargetModel.SqlSetText6(fReadedValue);
                                break;
                            case "Text6Bak":
                                aTargetModel.SqlSetText6Bak(fReadedValue);
                                break;
                            case "Url6":
                                aTargetModel.SqlSetUrl6(fReadedValue);
                                break;
                            case "Url6Bak":
                                aTargetModel.SqlSetUrl6Bak(fReadedValue);
                                break;
                            case "Text7":
                                aTargetModel.SqlSetText7(fReadedValue);
                                break;
                            case "Text7Bak":
                                aTargetModel.SqlSetText7Bak(fReadedValue);
                                break;
                            case "Url7":
                                aTargetModel.SqlSetUrl7(fReadedValue);
                                break;
                            case "Url7Bak":
                                aTargetModel.SqlSetUrl7Bak(fReadedValue);
                                break;
                            case "Text8":
                                aTargetModel.SqlSetText8(fReadedValue);
                                break;
                            case "Text8Bak":
                                aTargetModel.SqlSetText8Bak(fReadedValue);
                                break;
                            case "Url8":
                                aTargetModel.SqlSetUrl8(fReadedValue);
                                break;
                            case "Url8Bak":
                                aTargetModel.SqlSetUrl8Bak(fReadedValue);
                                break;
                            case "Text9":
                                aTargetModel.SqlSetText9(fReadedValue);
                                break;
                            case "Text9Bak":
                                aTargetModel.SqlSetText9Bak(fReadedValue);
                                break;
                            case "Url9":
                                aTargetModel.SqlSetUrl9(fReadedValue);
                                break;
                            case "Url9Bak":
                                aTargetModel.SqlSetUrl9Bak(fReadedValue);
                                break;
                            case "Text10":
                                aTargetModel.SqlSetText10(fReadedValue);
                                break;
                            case "Text10Bak":
                                aTargetModel.SqlSetText10Bak(fReadedValue);
                                break;
                            case "Url10":
                                aTargetModel.SqlSetUrl10(fReadedValue);
                                break;
                            case "Url10Bak":
                                aTargetModel.SqlSetUrl10Bak(fReadedValue);
                                break;
                            // Cause and LastUpdateTime close the list, in the same order as in the
                            // full path.
                            case "Cause":
                                aTargetModel.SqlSetCause(fReadedValue);
                                break;
                            // There is no default branch, so any unmatched name falls through
                            // silently after its value has been read. For example, a SqlColumn
                            // named "Foo" that the reader can supply is fetched and ignored, with
                            // no error and no log entry.
                            case "LastUpdateTime":
                                aTargetModel.SqlSetLastUpdateTime(fReadedValue);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                 // Every failure is logged here and rethrown, so the caller can tell a partial
                 // read from a full one. Fields set before the failing column keep their new
                 // values, and the rest keep whatever the model held before.
                 ServiceLocator.GetLogParent().Print.Error(ex);
                 // The bare throw keeps the original exception and its stack trace. A caller
                 // catching it sees where the read failed, not this catch block.
                 throw;
            }
            
        }
    }
}
