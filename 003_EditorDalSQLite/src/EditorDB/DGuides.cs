/*
 * Builds the parameterized INSERT statement for the guide table and wraps it in a SQLite command
 * tied to a connection the caller supplies. GetInsertCommand first appends a column list and then
 * a placeholder list in the same order, because SQLite pairs each column with a value by position,
 * not by name. The returned command has its connection and text set but no parameters, so the
 * caller must add one value per placeholder before executing. Nothing is opened or run here, and
 * the connection and the command's lifetime stay with the caller.
 */
using System;
using Editor.Domain.EditorDB;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DGuides:Basic.DBasic,Editor.DalInterface.EditorDB.IGuides
    {
        /// <summary>
        /// Returns a new, unexecuted command whose text is the full INSERT statement and whose
        /// Connection is aConn. It does not open aConn, start a transaction or add parameters, so
        /// the caller opens the connection, binds every placeholder and disposes the command.
        /// Because the text never changes between calls, one returned command can be reused for
        /// several rows by changing parameter values between executions.
        /// </summary>
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            // The statement is assembled piece by piece in one builder: the table name, then the
            // column list, then the values list. The parts are only joined into a string when
            // CommandText is set near the end of the method.
            StringBuilder vSqlInsert = new StringBuilder();
            // The table name comes from the static JW_Guides.TableName and is joined straight into
            // the SQL text rather than bound as a parameter. SQLite can bind values but not
            // identifiers. For a table named G, the text so far is "Insert into G(", and SQLite
            // accepts it without a space before the parenthesis.
            vSqlInsert.Append("Insert into " + JW_Guides.TableName + "(");
                                       // Each column name is followed by its own comma, and
                                       // StartForm4 is the only entry without one. To add a column
                                       // in the middle, append "Name," like its neighbours. To add
                                       // one after StartForm4, give StartForm4 a comma and leave
                                       // the new last entry bare. Otherwise the statement has a
                                       // syntax error.
                                       vSqlInsert.Append("GuideID,");
                                       vSqlInsert.Append("GuideName,");
                                       vSqlInsert.Append("Version,");
                                       vSqlInsert.Append("Type,");
                                       vSqlInsert.Append("Consumptive,");
                                       vSqlInsert.Append("Area,");
                                       vSqlInsert.Append("RecordTime,");
                                       vSqlInsert.Append("City,");
                                       vSqlInsert.Append("Village,");
                                  // Numbered groups are written in the order 2, 1, 3 in this list.
                                  // The values list below repeats exactly that order, which is all
                                  // that matters, since SQLite pairs columns and placeholders by
                                  // position. Sorting only one list to 1, 2, 3 would swap values
                                  // between columns without any error, because the counts would
                                  // still match.
                                  vSqlInsert.Append("Category2,");
                                  vSqlInsert.Append("Category1,");
                                  vSqlInsert.Append("Category3,");
                                  vSqlInsert.Append("Name2,");
                                  vSqlInsert.Append("Name1,");
                                  vSqlInsert.Append("Name3,");
                                  vSqlInsert.Append("Manager,");
                                  vSqlInsert.Append("Engineer,");
                                  vSqlInsert.Append("InoutputRevise,");
                                  vSqlInsert.Append("XMindRevise,");
                                  vSqlInsert.Append("Area2,");
                                  vSqlInsert.Append("Area1,");
                                  vSqlInsert.Append("Area3,");
                                  vSqlInsert.Append("City2,");
                                  vSqlInsert.Append("City1,");
                                  vSqlInsert.Append("City3,");
                                       vSqlInsert.Append("Village2,");
                                  vSqlInsert.Append("Village1,");
                                  vSqlInsert.Append("Village3,");
                                       // Here the suffixed Shenghe columns come before the
                                       // unsuffixed Shenghe, while the Pici group lists Pici first
                                       // and then Pici2 and Pici1. These irregular orders are
                                       // mirrored exactly in the placeholder list, so any
                                       // reordering has to be made in both lists at once.
                                       vSqlInsert.Append("Shenghe2,");
                                  vSqlInsert.Append("Shenghe1,");
                                  vSqlInsert.Append("Shenghe3,");
                                       vSqlInsert.Append("Shenghe,");
                                  vSqlInsert.Append("Pici,");
                                  vSqlInsert.Append("Pici2,");
                                  vSqlInsert.Append("Pici1,");
                                  vSqlInsert.Append("Jigou,");
                                              // Type2, Type1 and Type3 are listed far from the
                                              // plain Type column at the start of the list. Their
                                              // position in the column list fixes their position
                                              // in the values list too.
                                              vSqlInsert.Append("Type2,");
                                  vSqlInsert.Append("Type1,");
                                  vSqlInsert.Append("Type3,");
                                  vSqlInsert.Append("Zhengshu,");
                                  vSqlInsert.Append("BaoZhengJiGuan,");
                                       // Column names such as ColudScope and ComputerettingMemory
                                       // must match the table's column names exactly as spelled
                                       // here. They must also match the parameter names the caller
                                       // adds, since the placeholders reuse the same text after
                                       // the @ sign.
                                       vSqlInsert.Append("UsingType,");
                                       vSqlInsert.Append("StartDate,");
                                       vSqlInsert.Append("EndDate,");
                                       vSqlInsert.Append("DataStart,");
                                       vSqlInsert.Append("Usage,");
                                       vSqlInsert.Append("ColudScope,");
                                       vSqlInsert.Append("ColudScope2,");
                                       vSqlInsert.Append("ColudScope1,");
                                       vSqlInsert.Append("ColudScope3,");
                                       vSqlInsert.Append("AnnualCondition2,");
                                       vSqlInsert.Append("AnnualCondition1,");
                                       vSqlInsert.Append("AnnualCondition3,");
                                       vSqlInsert.Append("Temperature,");
                                       vSqlInsert.Append("Humidity,");
                                       vSqlInsert.Append("Precipitation,");
                                       vSqlInsert.Append("Sunshine,");
                                       vSqlInsert.Append("Duration,");
                                       // From here on, most entries come in groups of four: a
                                       // plain column followed by its 2, 1 and 3 variants, as in
                                       // ComputerOS, ComputerOS2, ComputerOS1, ComputerOS3. A new
                                       // four-column group needs the same four names, in the same
                                       // order, in the placeholder list.
                                       vSqlInsert.Append("ComputerOS,");
                                       vSqlInsert.Append("ComputerOS2,");
                                       vSqlInsert.Append("ComputerOS1,");
                                       vSqlInsert.Append("ComputerOS3,");
                                       vSqlInsert.Append("ComputerCPU,");
                                       vSqlInsert.Append("ComputerCPU2,");
                                       vSqlInsert.Append("ComputerCPU1,");
                                       vSqlInsert.Append("ComputerCPU3,");
                                       vSqlInsert.Append("ComputerettingMemory,");
                                       vSqlInsert.Append("ComputerettingMemory2,");
                                       vSqlInsert.Append("ComputerettingMemory1,");
                                       vSqlInsert.Append("ComputerettingMemory3,");
                                       vSqlInsert.Append("ComputerGPU,");
                                       vSqlInsert.Append("ComputerGPU2,");
                                       vSqlInsert.Append("ComputerGPU1,");
                                       vSqlInsert.Append("ComputerGPU3,");
                                       vSqlInsert.Append("StorageFormat,");
                                       vSqlInsert.Append("StorageFormat2,");
                                       vSqlInsert.Append("StorageFormat1,");
                                       vSqlInsert.Append("StorageFormat3,");
                                       vSqlInsert.Append("StorageMedium,");
                                       vSqlInsert.Append("StorageMedium2,");
                                       vSqlInsert.Append("StorageMedium1,");
                                       vSqlInsert.Append("StorageMedium3,");
                                       vSqlInsert.Append("StorageStorage,");
                                       vSqlInsert.Append("StorageStorage2,");
                                       vSqlInsert.Append("StorageStorage1,");
                                       vSqlInsert.Append("StorageStorage3,");
                                       vSqlInsert.Append("FileSize,");
                                       vSqlInsert.Append("FileSize2,");
                                       vSqlInsert.Append("FileSize1,");
                                       vSqlInsert.Append("FileSize3,");
                                       vSqlInsert.Append("FileType,");
                                       vSqlInsert.Append("FileType2,");
                                       vSqlInsert.Append("FileType1,");
                                       vSqlInsert.Append("FileType3,");
                                       vSqlInsert.Append("Sourcing,");
                                       vSqlInsert.Append("Sourcing2,");
                                       vSqlInsert.Append("Sourcing1,");
                                       vSqlInsert.Append("Sourcing3,");
                                       vSqlInsert.Append("Invest,");
                                       vSqlInsert.Append("Invest2,");
                                       vSqlInsert.Append("Invest1,");
                                       vSqlInsert.Append("Invest3,");
                                       vSqlInsert.Append("Inout_list,");
                                       vSqlInsert.Append("Inout_list2,");
                                       vSqlInsert.Append("Inout_list1,");
                                       vSqlInsert.Append("Inout_list3,");
                                       vSqlInsert.Append("xmind,");
                                       vSqlInsert.Append("xmind2,");
                                       vSqlInsert.Append("xmind1,");
                                       vSqlInsert.Append("xmind3,");
                                       vSqlInsert.Append("Word,");
                                       vSqlInsert.Append("Word2,");
                                       vSqlInsert.Append("Word1,");
                                       vSqlInsert.Append("Word3,");
                                       // PictureNum, Pic_location, Pic_shoot and Print_status
                                       // break the four-column pattern and stand alone.
                                       // HasDecision does the same further down. Each still needs
                                       // exactly one matching placeholder at the same position.
                                       vSqlInsert.Append("PictureNum,");
                                       vSqlInsert.Append("Pic_location,");
                                       vSqlInsert.Append("Pic_shoot,");
                                       vSqlInsert.Append("Print_status,");
                                       vSqlInsert.Append("AcceptStatus,");
                                       vSqlInsert.Append("AcceptStatus2,");
                                       vSqlInsert.Append("AcceptStatus1,");
                                       vSqlInsert.Append("AcceptStatus3,");
                                       vSqlInsert.Append("ReviewStatus,");
                                       vSqlInsert.Append("ReviewStatus2,");
                                       vSqlInsert.Append("ReviewStatus1,");
                                       vSqlInsert.Append("ReviewStatus3,");
                                       vSqlInsert.Append("WorkJournal,");
                                       vSqlInsert.Append("WorkJournal2,");
                                       vSqlInsert.Append("WorkJournal1,");
                                       vSqlInsert.Append("WorkJournal3,");
                                       vSqlInsert.Append("HasDecision,");
                                       vSqlInsert.Append("QualityControl,");
                                       vSqlInsert.Append("QualityControl2,");
                                       vSqlInsert.Append("QualityControl1,");
                                       vSqlInsert.Append("QualityControl3,");
                                       vSqlInsert.Append("Photo,");
                                       vSqlInsert.Append("Photo2,");
                                       vSqlInsert.Append("Photo1,");
                                       vSqlInsert.Append("Photo3,");
                                       vSqlInsert.Append("Expropriation,");
                                       vSqlInsert.Append("Expropriation2,");
                                       vSqlInsert.Append("Expropriation1,");
                                       vSqlInsert.Append("Expropriation3,");
                                       // StartForm4 closes the column list, which holds 144 names.
                                       // The values list below must also hold 144 placeholders. If
                                       // the counts differ, SQLite rejects the statement when it
                                       // is prepared. If the counts match but the order differs,
                                       // values are silently stored in the wrong columns.
                                       vSqlInsert.Append("StartForm4");
                                        // This closes the column list and opens the values list,
                                        // giving "...,StartForm4) Values (". From here, each entry
                                        // is the column name from the matching position above with
                                        // an @ prefix, which SQLite treats as a named parameter.
                                        vSqlInsert.Append(") Values (");
                                        // The values list starts with @GuideID at position 1,
                                        // matching GuideID above. The caller's parameter
                                        // collection must contain a parameter for every one of
                                        // these names. Any placeholder left without a value leaves
                                        // that column without the intended data.
                                        vSqlInsert.Append("@GuideID,");
                                        vSqlInsert.Append("@GuideName,");
                                        vSqlInsert.Append("@Version,");
                                        vSqlInsert.Append("@Type,");
                                        vSqlInsert.Append("@Consumptive,");
                                        vSqlInsert.Append("@Area,");
                                        vSqlInsert.Append("@RecordTime,");
                                        vSqlInsert.Append("@City,");
                                        vSqlInsert.Append("@Village,");
                                  // This mirrors the 2, 1, 3 order of the Category, Name, Area,
                                  // City and Village groups in the column list. For example,
                                  // @Category2 is the tenth placeholder, and Category2 is the
                                  // tenth column.
                                  vSqlInsert.Append("@Category2,");
                                  vSqlInsert.Append("@Category1,");
                                  vSqlInsert.Append("@Category3,");
                                  vSqlInsert.Append("@Name2,");
                                  vSqlInsert.Append("@Name1,");
                                  vSqlInsert.Append("@Name3,");
                                  vSqlInsert.Append("@Manager,");
                                  vSqlInsert.Append("@Engineer,");
                                  vSqlInsert.Append("@InoutputRevise,");
                                  vSqlInsert.Append("@XMindRevise,");
                                  vSqlInsert.Append("@Area2,");
                                  vSqlInsert.Append("@Area1,");
                                  vSqlInsert.Append("@Area3,");
                                  vSqlInsert.Append("@City2,");
                                  vSqlInsert.Append("@City1,");
                                  vSqlInsert.Append("@City3,");
                                        vSqlInsert.Append("@Village2,");
                                  vSqlInsert.Append("@Village1,");
                                  vSqlInsert.Append("@Village3,");
                                        vSqlInsert.Append("@Shenghe2,");
                                  vSqlInsert.Append("@Shenghe1,");
                                  vSqlInsert.Append("@Shenghe3,");
                                        vSqlInsert.Append("@Shenghe,");
                                  vSqlInsert.Append("@Pici,");
                                  vSqlInsert.Append("@Pici2,");
                                  vSqlInsert.Append("@Pici1,");
                                  vSqlInsert.Append("@Jigou,");
                                              // @Type2, @Type1 and @Type3 sit at the same
                                              // positions as Type2, Type1 and Type3 above, after
                                              // @Jigou. Moving either copy alone shifts every
                                              // later pairing by one place.
                                              vSqlInsert.Append("@Type2,");
                                  vSqlInsert.Append("@Type1,");
                                  vSqlInsert.Append("@Type3,");
                                  vSqlInsert.Append("@Zhengshu,");
                                  vSqlInsert.Append("@BaoZhengJiGuan,");
                                        vSqlInsert.Append("@UsingType,");
                                        vSqlInsert.Append("@StartDate,");
                                        vSqlInsert.Append("@EndDate,");
                                        vSqlInsert.Append("@DataStart,");
                                        vSqlInsert.Append("@Usage,");
                                        vSqlInsert.Append("@ColudScope,");
                                        vSqlInsert.Append("@ColudScope2,");
                                        vSqlInsert.Append("@ColudScope1,");
                                        vSqlInsert.Append("@ColudScope3,");
                                        vSqlInsert.Append("@AnnualCondition2,");
                                        vSqlInsert.Append("@AnnualCondition1,");
                                        vSqlInsert.Append("@AnnualCondition3,");
                                        vSqlInsert.Append("@Temperature,");
                                        vSqlInsert.Append("@Humidity,");
                                        vSqlInsert.Append("@Precipitation,");
                                        vSqlInsert.Append("@Sunshine,");
                                        vSqlInsert.Append("@Duration,");
                                        vSqlInsert.Append("@ComputerOS,");
                                        vSqlInsert.Append("@ComputerOS2,");
                                        vSqlInsert.Append("@ComputerOS1,");
                                        vSqlInsert.Append("@ComputerOS3,");
                                        vSqlInsert.Append("@ComputerCPU,");
                                        vSqlInsert.Append("@ComputerCPU2,");
                                        vSqlInsert.Append("@ComputerCPU1,");
                                        vSqlInsert.Append("@ComputerCPU3,");
                                        vSqlInsert.Append("@ComputerettingMemory,");
                                        vSqlInsert.Append("@ComputerettingMemory2,");
                                        vSqlInsert.Append("@ComputerettingMemory1,");
                                        vSqlInsert.Append("@ComputerettingMemory3,");
                                        vSqlInsert.Append("@ComputerGPU,");
                                        vSqlInsert.Append("@ComputerGPU2,");
                                        vSqlInsert.Append("@ComputerGPU1,");
                                        vSqlInsert.Append("@ComputerGPU3,");
                                        vSqlInsert.Append("@StorageFormat,");
                                        vSqlInsert.Append("@StorageFormat2,");
                                        vSqlInsert.Append("@StorageFormat1,");
                                        vSqlInsert.Append("@StorageFormat3,");
                                        vSqlInsert.Append("@StorageMedium,");
                                        vSqlInsert.Append("@StorageMedium2,");
                                        vSqlInsert.Append("@StorageMedium1,");
                                        vSqlInsert.Append("@StorageMedium3,");
                                        vSqlInsert.Append("@StorageStorage,");
                                        vSqlInsert.Append("@StorageStorage2,");
                                        vSqlInsert.Append("@StorageStorage1,");
                                        vSqlInsert.Append("@StorageStorage3,");
                                        vSqlInsert.Append("@FileSize,");
                                        vSqlInsert.Append("@FileSize2,");
                                        vSqlInsert.Append("@FileSize1,");
                                        vSqlInsert.Append("@FileSize3,");
                                        vSqlInsert.Append("@FileType,");
                                        vSqlInsert.Append("@FileType2,");
                                        vSqlInsert.Append("@FileType1,");
                                        vSqlInsert.Append("@FileType3,");
                                        vSqlInsert.Append("@Sourcing,");
                                        vSqlInsert.Append("@Sourcing2,");
                                        vSqlInsert.Append("@Sourcing1,");
                                        vSqlInsert.Append("@Sourcing3,");
                                        vSqlInsert.Append("@Invest,");
                                        vSqlInsert.Append("@Invest2,");
                                        vSqlInsert.Append("@Invest1,");
                                        vSqlInsert.Append("@Invest3,");
                                        vSqlInsert.Append("@Inout_list,");
                                        vSqlInsert.Append("@Inout_list2,");
                                        vSqlInsert.Append("@Inout_list1,");
                                        vSqlInsert.Append("@Inout_list3,");
                                        vSqlInsert.Append("@xmind,");
                                        vSqlInsert.Append("@xmind2,");
                                        vSqlInsert.Append("@xmind1,");
                                        vSqlInsert.Append("@xmind3,");
                                        vSqlInsert.Append("@Word,");
                                        vSqlInsert.Append("@Word2,");
                                        vSqlInsert.Append("@Word1,");
                                        vSqlInsert.Append("@Word3,");
                                        vSqlInsert.Append("@PictureNum,");
                                        vSqlInsert.Append("@Pic_location,");
                                        vSqlInsert.Append("@Pic_shoot,");
                                        vSqlInsert.Append("@Print_status,");
                                        vSqlInsert.Append("@AcceptStatus,");
                                        vSqlInsert.Append("@AcceptStatus2,");
                                        vSqlInsert.Append("@AcceptStatus1,");
                                        vSqlInsert.Append("@AcceptStatus3,");
                                        vSqlInsert.Append("@ReviewStatus,");
                                        vSqlInsert.Append("@ReviewStatus2,");
                                        vSqlInsert.Append("@ReviewStatus1,");
                                        vSqlInsert.Append("@ReviewStatus3,");
                                        vSqlInsert.Append("@WorkJournal,");
                                        vSqlInsert.Append("@WorkJournal2,");
                                        vSqlInsert.Append("@WorkJournal1,");
                                        vSqlInsert.Append("@WorkJournal3,");
                                        // @HasDecision is a single placeholder between the
                                        // WorkJournal and QualityControl groups, just as
                                        // HasDecision is in the column list.
                                        vSqlInsert.Append("@HasDecision,");
                                        vSqlInsert.Append("@QualityControl,");
                                        vSqlInsert.Append("@QualityControl2,");
                                        vSqlInsert.Append("@QualityControl1,");
                                        vSqlInsert.Append("@QualityControl3,");
                                        vSqlInsert.Append("@Photo,");
                                        vSqlInsert.Append("@Photo2,");
                                        vSqlInsert.Append("@Photo1,");
                                        vSqlInsert.Append("@Photo3,");
                                        vSqlInsert.Append("@Expropriation,");
                                        vSqlInsert.Append("@Expropriation2,");
                                        vSqlInsert.Append("@Expropriation1,");
                                        vSqlInsert.Append("@Expropriation3,");
                                        // @StartForm4 is placeholder 144 and, like StartForm4
                                        // above, has no trailing comma because the closing
                                        // parenthesis comes next. Any new placeholder added after
                                        // it needs a comma inserted here first.
                                        vSqlInsert.Append("@StartForm4"); 
                // The closing parenthesis completes the statement. The text ends without a
                // semicolon, which SQLite accepts for a single statement.
                vSqlInsert.Append(")");

            // A System.Data.SQLite command is created but returned as the provider-neutral
            // DbCommand. Callers can therefore add parameters through CreateParameter and the
            // Parameters collection without referring to SQLite types, although the command only
            // works with a SQLite connection.
            DbCommand aCmd = new SQLiteCommand();
            // The command is bound to aConn, the connection the caller passes in. The connection
            // must be open before the command is executed. If the caller runs a transaction on it,
            // the command's Transaction property also has to be set, which this method does not
            // do.
            aCmd.Connection = aConn;
            // The builder is turned into a string once, here. The result is a single INSERT of 144
            // columns and 144 placeholders, with no values embedded in the text.
            aCmd.CommandText = vSqlInsert.ToString();
            // The caller owns the returned command and should dispose it after use. Disposing the
            // command does not close aConn.
            return aCmd;
        }
    }
}
