using System;
using Editor.Domain.EditorDB;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DGuides:Basic.DBasic,Editor.DalInterface.EditorDB.IGuides
    {
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            // Each Append adds exactly one column name or one placeholder. The n-th Append of the
            // column list and the n-th Append of the values list must therefore describe the same
            // column.
            StringBuilder vSqlInsert = new StringBuilder();
            // The table name is concatenated rather than bound because SQL parameters can stand
            // only for values, never for identifiers. It is followed directly by "(" with no
            // space, which SQLite accepts.
            vSqlInsert.Append("Insert into " + JW_Guides.TableName + "(");
                                       // The columns of JW_Guides in their declared order.
                                       vSqlInsert.Append(JW_Guides.UUID + ",");
                                       vSqlInsert.Append(JW_Guides.ID + ",");
                                       vSqlInsert.Append(JW_Guides.PlanUUID + ",");
                                       vSqlInsert.Append(JW_Guides.PlanID + ",");
                                       vSqlInsert.Append(JW_Guides.GroupUUID + ",");
                                       vSqlInsert.Append(JW_Guides.GroupID + ",");
                                       vSqlInsert.Append(JW_Guides.ConflictsStatus + ",");
                                       vSqlInsert.Append(JW_Guides.RepeatStatus + ",");
                                       vSqlInsert.Append(JW_Guides.OnlineStatus + ",");
                                  vSqlInsert.Append(JW_Guides.LocalStatus + ",");
                                  vSqlInsert.Append(JW_Guides.Tag + ",");
                                  vSqlInsert.Append(JW_Guides.TagBak + ",");
                                  vSqlInsert.Append(JW_Guides.Pause + ",");
                                  vSqlInsert.Append(JW_Guides.PauseBak + ",");
                                  vSqlInsert.Append(JW_Guides.Repeat + ",");
                                  vSqlInsert.Append(JW_Guides.RepeatBak + ",");
                                  vSqlInsert.Append(JW_Guides.Title1 + ",");
                                  vSqlInsert.Append(JW_Guides.Title1Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Text11 + ",");
                                  vSqlInsert.Append(JW_Guides.Text11Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Url11 + ",");
                                  vSqlInsert.Append(JW_Guides.Url11Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Text12 + ",");
                                  vSqlInsert.Append(JW_Guides.Text12Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Url12 + ",");
                                       vSqlInsert.Append(JW_Guides.Url12Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Text13 + ",");
                                  vSqlInsert.Append(JW_Guides.Text13Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url13 + ",");
                                  vSqlInsert.Append(JW_Guides.Url13Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Text14 + ",");
                                       vSqlInsert.Append(JW_Guides.Text14Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Url14 + ",");
                                  vSqlInsert.Append(JW_Guides.Url14Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Text15 + ",");
                                  vSqlInsert.Append(JW_Guides.Text15Bak + ",");
                                              vSqlInsert.Append(JW_Guides.Url15 + ",");
                                  vSqlInsert.Append(JW_Guides.Url15Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Text16 + ",");
                                  vSqlInsert.Append(JW_Guides.Text16Bak + ",");
                                  vSqlInsert.Append(JW_Guides.Url16 + ",");
                                       vSqlInsert.Append(JW_Guides.Url16Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text17 + ",");
                                       vSqlInsert.Append(JW_Guides.Text17Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url17 + ",");
                                       vSqlInsert.Append(JW_Guides.Url17Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text18 + ",");
                                       vSqlInsert.Append(JW_Guides.Text18Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url18 + ",");
                                       vSqlInsert.Append(JW_Guides.Url18Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text19 + ",");
                                       vSqlInsert.Append(JW_Guides.Text19Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url19 + ",");
                                       vSqlInsert.Append(JW_Guides.Url19Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text110 + ",");
                                       vSqlInsert.Append(JW_Guides.Text110Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url110 + ",");
                                       vSqlInsert.Append(JW_Guides.Url110Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Title2 + ",");
                                       vSqlInsert.Append(JW_Guides.Title2Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text21 + ",");
                                       vSqlInsert.Append(JW_Guides.Text21Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url21 + ",");
                                       vSqlInsert.Append(JW_Guides.Url21Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text22 + ",");
                                       vSqlInsert.Append(JW_Guides.Text22Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url22 + ",");
                                       vSqlInsert.Append(JW_Guides.Url22Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text23 + ",");
                                       vSqlInsert.Append(JW_Guides.Text23Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url23 + ",");
                                       vSqlInsert.Append(JW_Guides.Url23Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text24 + ",");
                                       vSqlInsert.Append(JW_Guides.Text24Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url24 + ",");
                                       vSqlInsert.Append(JW_Guides.Url24Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text25 + ",");
                                       vSqlInsert.Append(JW_Guides.Text25Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url25 + ",");
                                       vSqlInsert.Append(JW_Guides.Url25Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text26 + ",");
                                       vSqlInsert.Append(JW_Guides.Text26Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url26 + ",");
                                       vSqlInsert.Append(JW_Guides.Url26Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text27 + ",");
                                       vSqlInsert.Append(JW_Guides.Text27Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url27 + ",");
                                       vSqlInsert.Append(JW_Guides.Url27Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text28 + ",");
                                       vSqlInsert.Append(JW_Guides.Text28Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url28 + ",");
                                       vSqlInsert.Append(JW_Guides.Url28Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text29 + ",");
                                       vSqlInsert.Append(JW_Guides.Text29Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url29 + ",");
                                       vSqlInsert.Append(JW_Guides.Url29Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text210 + ",");
                                       vSqlInsert.Append(JW_Guides.Text210Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url210 + ",");
                                       vSqlInsert.Append(JW_Guides.Url210Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Title3 + ",");
                                       vSqlInsert.Append(JW_Guides.Title3Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text31 + ",");
                                       vSqlInsert.Append(JW_Guides.Text31Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url31 + ",");
                                       vSqlInsert.Append(JW_Guides.Url31Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text32 + ",");
                                       vSqlInsert.Append(JW_Guides.Text32Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url32 + ",");
                                       vSqlInsert.Append(JW_Guides.Url32Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text33 + ",");
                                       vSqlInsert.Append(JW_Guides.Text33Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url33 + ",");
                                       vSqlInsert.Append(JW_Guides.Url33Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text34 + ",");
                                       vSqlInsert.Append(JW_Guides.Text34Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url34 + ",");
                                       vSqlInsert.Append(JW_Guides.Url34Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text35 + ",");
                                       vSqlInsert.Append(JW_Guides.Text35Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url35 + ",");
                                       vSqlInsert.Append(JW_Guides.Url35Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text36 + ",");
                                       vSqlInsert.Append(JW_Guides.Text36Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url36 + ",");
                                       vSqlInsert.Append(JW_Guides.Url36Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text37 + ",");
                                       vSqlInsert.Append(JW_Guides.Text37Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url37 + ",");
                                       vSqlInsert.Append(JW_Guides.Url37Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text38 + ",");
                                       vSqlInsert.Append(JW_Guides.Text38Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url38 + ",");
                                       vSqlInsert.Append(JW_Guides.Url38Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text39 + ",");
                                       vSqlInsert.Append(JW_Guides.Text39Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url39 + ",");
                                       vSqlInsert.Append(JW_Guides.Url39Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Text310 + ",");
                                       vSqlInsert.Append(JW_Guides.Text310Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Url310 + ",");
                                       vSqlInsert.Append(JW_Guides.Url310Bak + ",");
                                       vSqlInsert.Append(JW_Guides.Cause + ",");
                                       // LastUpdateTime is the only column without a trailing comma
                                       // because it closes the column list; the same holds for
                                       // @LastUpdateTime in the values list. A column added after it
                                       // needs a comma appended here and after @LastUpdateTime. A
                                       // missing comma joins two names into one unknown
                                       // identifier, and an extra comma before the closing bracket
                                       // is a syntax error, so either mistake makes the whole
                                       // statement invalid.
                                       vSqlInsert.Append(JW_Guides.LastUpdateTime);
                                        // Closes the column list and opens the values list. The
                                        // spaces around Values are needed because every other
                                        // entry is separated by a comma alone.
                                        vSqlInsert.Append(") Values (");
                                        // SQLite pairs each value with the column at the same
                                        // position, not with the column of the same name. This
                                        // list must therefore keep exactly the order of the column
                                        // list: 144 columns and 144 placeholders, UUID first
                                        // and LastUpdateTime last. The placeholder names repeat the
                                        // column names only so the caller can bind values by name.
                                        // If one entry is moved in only one of the two lists,
                                        // values land in neighbouring columns. Because SQLite
                                        // types columns loosely, such a shift is usually stored
                                        // without any error.
                                        vSqlInsert.Append("@" + JW_Guides.UUID + ",");
                                        vSqlInsert.Append("@" + JW_Guides.ID + ",");
                                        vSqlInsert.Append("@" + JW_Guides.PlanUUID + ",");
                                        vSqlInsert.Append("@" + JW_Guides.PlanID + ",");
                                        vSqlInsert.Append("@" + JW_Guides.GroupUUID + ",");
                                        vSqlInsert.Append("@" + JW_Guides.GroupID + ",");
                                        vSqlInsert.Append("@" + JW_Guides.ConflictsStatus + ",");
                                        vSqlInsert.Append("@" + JW_Guides.RepeatStatus + ",");
                                        vSqlInsert.Append("@" + JW_Guides.OnlineStatus + ",");
                                  vSqlInsert.Append("@" + JW_Guides.LocalStatus + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Tag + ",");
                                  vSqlInsert.Append("@" + JW_Guides.TagBak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Pause + ",");
                                  vSqlInsert.Append("@" + JW_Guides.PauseBak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Repeat + ",");
                                  vSqlInsert.Append("@" + JW_Guides.RepeatBak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Title1 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Title1Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text11 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text11Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url11 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url11Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text12 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text12Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url12 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url12Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text13 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text13Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url13 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url13Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text14 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text14Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url14 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url14Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text15 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text15Bak + ",");
                                              vSqlInsert.Append("@" + JW_Guides.Url15 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url15Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text16 + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Text16Bak + ",");
                                  vSqlInsert.Append("@" + JW_Guides.Url16 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url16Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text17 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text17Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url17 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url17Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text18 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text18Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url18 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url18Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text19 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text19Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url19 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url19Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text110 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text110Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url110 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url110Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Title2 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Title2Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text21 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text21Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url21 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url21Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text22 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text22Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url22 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url22Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text23 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text23Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url23 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url23Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text24 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text24Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url24 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url24Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text25 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text25Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url25 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url25Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text26 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text26Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url26 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url26Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text27 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text27Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url27 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url27Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text28 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text28Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url28 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url28Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text29 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text29Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url29 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url29Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text210 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text210Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url210 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url210Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Title3 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Title3Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text31 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text31Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url31 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url31Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text32 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text32Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url32 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url32Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text33 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text33Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url33 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url33Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text34 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text34Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url34 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url34Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text35 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text35Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url35 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url35Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text36 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text36Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url36 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url36Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text37 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text37Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url37 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url37Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text38 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text38Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url38 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url38Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text39 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text39Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url39 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url39Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text310 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Text310Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url310 + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Url310Bak + ",");
                                        vSqlInsert.Append("@" + JW_Guides.Cause + ",");
                                        vSqlInsert.Append("@" + JW_Guides.LastUpdateTime);
                // Closes the values list and ends the statement. No terminating semicolon is
                // needed because the command holds a single statement.
                vSqlInsert.Append(")");

            // The command carries only the SQL text; no parameter is added here. Before executing
            // it, the caller has to add one parameter for each placeholder in the values list,
            // named to match. A SQLiteCommand is created but returned as DbCommand, so callers can
            // work through the provider-neutral ADO.NET types.
            DbCommand aCmd = new SQLiteCommand();
            // The connection is only attached here, not opened or closed. Opening it, any
            // transaction around the insert, and disposing of both the command and the connection
            // all stay with the caller. Because it is assigned to a SQLiteCommand, aConn is
            // expected to be a SQLite connection.
            aCmd.Connection = aConn;
            // The SQL text is the same on every call; only the parameter values differ between
            // records. Record data never becomes part of the SQL text, so quotes or other special
            // characters in a field cannot change the statement.
            aCmd.CommandText = vSqlInsert.ToString();
            return aCmd;
        }
    }
}
