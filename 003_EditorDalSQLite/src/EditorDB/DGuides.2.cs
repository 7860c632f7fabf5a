/*
 * Builds, but does not run, a SQLite upsert command for the guides table. One SQL text lists 144
 * columns and an @-named placeholder for each, and is then wrapped in a SQLiteCommand tied to the
 * caller's connection. GetReplaceCommand adds no parameters. The caller must add one parameter per
 * placeholder, set the values and execute the command. Because INSERT OR REPLACE deletes a
 * conflicting row before inserting, every column of the stored row comes from the supplied
 * parameters and is never merged with the old row's values.
 */
using System.Data.Common;
using System.Text;
using System.Data.SQLite;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// Data access class for the guides table on SQLite, reached through the IGuides and IBasic
    /// interfaces and derived from DBasic; the part shown here holds only the command builder for
    /// whole-row replacement.
    /// </summary>
    public class DGuides : Editor.DalSQLite.Basic.DBasic, Editor.DalInterface.EditorDB.IGuides, Editor.DalInterface.Basic.IBasic
    {
        #region Replace
        /// <summary>
        /// Creates a new command on every call, so no command object is shared between callers. The
        /// connection is only assigned here, never opened, closed or checked, and the returned
        /// command belongs to the caller to execute and dispose. The SQL text is identical on every
        /// call, so a caller writing many rows can keep one command and change only its parameter
        /// values between executions.
        /// </summary>
        public System.Data.Common.DbCommand GetReplaceCommand(System.Data.Common.DbConnection aConn)
        {
            // Each appended fragment begins with a space, so the joined text keeps column names,
            // commas and keywords as separate tokens no matter how the fragments are reordered.
            System.Text.StringBuilder cmdText = new System.Text.StringBuilder();
            // The table name is concatenated into the text rather than passed as a parameter,
            // because SQLite parameters bind values only, not identifiers. OR REPLACE means that
            // when the new row would break a UNIQUE or PRIMARY KEY constraint, SQLite deletes the
            // existing conflicting row and inserts this one; without a conflict the statement is a
            // plain insert.
            cmdText.Append("INSERT OR REPLACE INTO " + JW_Guides.TableName + " (");
            // Columns are paired with values by position, not by name: the nth column here
            // receives the nth placeholder after VALUES. For example, Item_GUID is first in both
            // lists, so @Item_GUID fills it. If a column were inserted third here but appended
            // last after VALUES, every later column would receive its neighbour's value.
            cmdText.Append(" Item_GUID,");
            cmdText.Append(" Item_Code,");
            cmdText.Append(" Item_Name,");
            cmdText.Append(" Item_Name1,");
            cmdText.Append(" Item_Name2,");
            cmdText.Append(" Item_Name3,");
            cmdText.Append(" Item_Name4,");
            cmdText.Append(" Item_Name5,");
            cmdText.Append(" Item_Name6,");
            cmdText.Append(" Item_Name7,");
            cmdText.Append(" Item_Name8,");
            cmdText.Append(" Item_Name9,");
            cmdText.Append(" Item_Name10,");
            cmdText.Append(" Item_Name11,");
            cmdText.Append(" Item_Name12,");
            cmdText.Append(" Item_Name13,");
            cmdText.Append(" Item_Name14,");
            cmdText.Append(" Item_Name15,");
            // Item_Color through Item_Color15 are 16 separate columns, like the Item_Name group
            // above, each with its own placeholder in the same relative place below.
            cmdText.Append(" Item_Color,");
            cmdText.Append(" Item_Color1,");
            cmdText.Append(" Item_Color2,");
            cmdText.Append(" Item_Color3,");
            cmdText.Append(" Item_Color4,");
            cmdText.Append(" Item_Color5,");
            cmdText.Append(" Item_Color6,");
            cmdText.Append(" Item_Color7,");
            cmdText.Append(" Item_Color8,");
            cmdText.Append(" Item_Color9,");
            cmdText.Append(" Item_Color10,");
            cmdText.Append(" Item_Color11,");
            cmdText.Append(" Item_Color12,");
            cmdText.Append(" Item_Color13,");
            cmdText.Append(" Item_Color14,");
            cmdText.Append(" Item_Color15,");
            cmdText.Append(" Item_Tab,");
            cmdText.Append(" Item_IsScene,");
            cmdText.Append(" Remark_Value,");
            cmdText.Append(" Remark1,");
            cmdText.Append(" Remark2,");
            cmdText.Append(" Remark3,");
            cmdText.Append(" Item_State,");
            // Input_User and Input_Date are rewritten on a replace like every other column. A
            // caller that wants to keep a row's original creation values must read them first and
            // pass them back in these parameters.
            cmdText.Append(" Input_User,");
            cmdText.Append(" Input_Date,");
            cmdText.Append(" Modify_Date,");
            cmdText.Append(" Modify_User,");
            cmdText.Append(" Memo,");
            cmdText.Append(" Company_Guid,");
            cmdText.Append(" Item_visible,");
            cmdText.Append(" Person_Code,");
            cmdText.Append(" Remark4,");
            cmdText.Append(" Remark5,");
            cmdText.Append(" Remark6,");
            cmdText.Append(" Remark7,");
            cmdText.Append(" Remark8,");
            cmdText.Append(" Remark9,");
            cmdText.Append(" Remark10,");
            cmdText.Append(" BDCode,");
            cmdText.Append(" Item_ZFCode,");
            cmdText.Append(" Item_CFCode,");
            cmdText.Append(" Item_FLCode,");
            cmdText.Append(" Item_GZCode,");
            cmdText.Append(" Item_SQNumber,");
            cmdText.Append(" Item_SQDate,");
            cmdText.Append(" Item_SQState,");
            cmdText.Append(" Item_NDCode,");
            cmdText.Append(" Item_FWCode,");
            cmdText.Append(" Item_GQCode,");
            cmdText.Append(" Item_DJCode,");
            cmdText.Append(" Item_CPCode,");
            cmdText.Append(" Item_GZ,");
            cmdText.Append(" Item_GZ1,");
            cmdText.Append(" Item_GZ2,");
            cmdText.Append(" Item_GZ3,");
            cmdText.Append(" Item_GZ4,");
            cmdText.Append(" Item_GZ5,");
            cmdText.Append(" Item_GZ6,");
            cmdText.Append(" Item_GZ7,");
            cmdText.Append(" Item_GZ8,");
            cmdText.Append(" Item_GZ9,");
            cmdText.Append(" Item_GZ10,");
            cmdText.Append(" Item_GZ11,");
            cmdText.Append(" Item_GZ12,");
            cmdText.Append(" Item_GZ13,");
            cmdText.Append(" Item_GZ14,");
            cmdText.Append(" Item_GZ15,");
            // The date columns are stored exactly as their parameters supply them. SQLite has no
            // separate date storage class, so the stored form depends on how the caller binds each
            // value.
            cmdText.Append(" BD_Date,");
            cmdText.Append(" BJ_Date,");
            cmdText.Append(" XZ_Date,");
            cmdText.Append(" GK_Date,");
            cmdText.Append(" PZ_Date,");
            cmdText.Append(" Item_BDCode,");
            cmdText.Append(" Item_PZDW,");
            cmdText.Append(" Item_BDState,");
            cmdText.Append(" Item_ZFDate,");
            cmdText.Append(" Item_ZFState,");
            cmdText.Append(" Item_CFDW,");
            cmdText.Append(" Item_CFDate,");
            cmdText.Append(" Item_CFState,");
            cmdText.Append(" Item_ZFPeople,");
            cmdText.Append(" Item_SPDate,");
            cmdText.Append(" Item_Type,");
            cmdText.Append(" Item_PName,");
            cmdText.Append(" Item_Length,");
            cmdText.Append(" Item_Width,");
            cmdText.Append(" Item_Height,");
            cmdText.Append(" Item_Diameter,");
            cmdText.Append(" Item_Spec,");
            cmdText.Append(" Item_Place,");
            cmdText.Append(" Item_Position,");
            cmdText.Append(" Item_Position1,");
            cmdText.Append(" Item_Address,");
            cmdText.Append(" Item_Stype,");
            cmdText.Append(" Item_Model,");
            cmdText.Append(" Item_GKDate,");
            cmdText.Append(" Item_ExtentValue,");
            cmdText.Append(" Item_ReservoirValue,");
            cmdText.Append(" Item_HouseSpec,");
            cmdText.Append(" Item_Prestore,");
            cmdText.Append(" Item_ProFile,");
            cmdText.Append(" Item_Use,");
            cmdText.Append(" Item_CLHDate,");
            cmdText.Append(" Item_Lxr,");
            cmdText.Append(" Item_LxTel,");
            cmdText.Append(" Item_BZCode,");
            cmdText.Append(" Item_Finish,");
            cmdText.Append(" Item_GYQ,");
            cmdText.Append(" Item_GYQ1,");
            cmdText.Append(" Item_GYQ2,");
            cmdText.Append(" Item_GYQ3,");
            cmdText.Append(" Item_GYQ4,");
            cmdText.Append(" Item_GYQ5,");
            cmdText.Append(" Item_GYQ6,");
            cmdText.Append(" Item_GYQ7,");
            cmdText.Append(" Item_GYQ8,");
            cmdText.Append(" Item_GYQ9,");
            cmdText.Append(" Item_GYQ10,");
            cmdText.Append(" Item_GYQ11,");
            cmdText.Append(" Item_GYQ12,");
            cmdText.Append(" Item_GYQ13,");
            cmdText.Append(" Item_GYQ14,");
            cmdText.Append(" Item_GYQ15,");
            cmdText.Append(" Item_YT,");
            cmdText.Append(" Item_YT1,");
            // The last column closes the list with a parenthesis instead of a comma. Adding a
            // column after it means moving that parenthesis, and the counts on both sides,
            // currently 144 each, must stay equal or SQLite rejects the statement for a mismatch
            // between values and columns.
            cmdText.Append(" Item_YT2)");
            // The placeholders that follow must match, one for one and in the same order, the
            // column list above. The caller's parameters must carry these same names for the
            // values to bind.
            cmdText.Append(" VALUES (");
            // Each placeholder is spelled like its column only for readability. Parameters bind to
            // placeholders by name, while placeholders fill columns by position, so renaming a
            // placeholder also requires renaming the parameter the caller adds.
            cmdText.Append(" @Item_GUID,");
            cmdText.Append(" @Item_Code,");
            cmdText.Append(" @Item_Name,");
            cmdText.Append(" @Item_Name1,");
            cmdText.Append(" @Item_Name2,");
            cmdText.Append(" @Item_Name3,");
            cmdText.Append(" @Item_Name4,");
            cmdText.Append(" @Item_Name5,");
            cmdText.Append(" @Item_Name6,");
            cmdText.Append(" @Item_Name7,");
            cmdText.Append(" @Item_Name8,");
            cmdText.Append(" @Item_Name9,");
            cmdText.Append(" @Item_Name10,");
            cmdText.Append(" @Item_Name11,");
            cmdText.Append(" @Item_Name12,");
            cmdText.Append(" @Item_Name13,");
            cmdText.Append(" @Item_Name14,");
            cmdText.Append(" @Item_Name15,");
            cmdText.Append(" @Item_Color,");
            cmdText.Append(" @Item_Color1,");
            cmdText.Append(" @Item_Color2,");
            cmdText.Append(" @Item_Color3,");
            cmdText.Append(" @Item_Color4,");
            cmdText.Append(" @Item_Color5,");
            cmdText.Append(" @Item_Color6,");
            cmdText.Append(" @Item_Color7,");
            cmdText.Append(" @Item_Color8,");
            cmdText.Append(" @Item_Color9,");
            cmdText.Append(" @Item_Color10,");
            cmdText.Append(" @Item_Color11,");
            cmdText.Append(" @Item_Color12,");
            cmdText.Append(" @Item_Color13,");
            cmdText.Append(" @Item_Color14,");
            cmdText.Append(" @Item_Color15,");
            cmdText.Append(" @Item_Tab,");
            cmdText.Append(" @Item_IsScene,");
            cmdText.Append(" @Remark_Value,");
            cmdText.Append(" @Remark1,");
            cmdText.Append(" @Remark2,");
            cmdText.Append(" @Remark3,");
            cmdText.Append(" @Item_State,");
            cmdText.Append(" @Input_User,");
            cmdText.Append(" @Input_Date,");
            cmdText.Append(" @Modify_Date,");
            cmdText.Append(" @Modify_User,");
            cmdText.Append(" @Memo,");
            cmdText.Append(" @Company_Guid,");
            cmdText.Append(" @Item_visible,");
            cmdText.Append(" @Person_Code,");
            cmdText.Append(" @Remark4,");
            cmdText.Append(" @Remark5,");
            cmdText.Append(" @Remark6,");
            cmdText.Append(" @Remark7,");
            cmdText.Append(" @Remark8,");
            cmdText.Append(" @Remark9,");
            cmdText.Append(" @Remark10,");
            cmdText.Append(" @BDCode,");
            cmdText.Append(" @Item_ZFCode,");
            cmdText.Append(" @Item_CFCode,");
            cmdText.Append(" @Item_FLCode,");
            cmdText.Append(" @Item_GZCode,");
            cmdText.Append(" @Item_SQNumber,");
            cmdText.Append(" @Item_SQDate,");
            cmdText.Append(" @Item_SQState,");
            cmdText.Append(" @Item_NDCode,");
            cmdText.Append(" @Item_FWCode,");
            cmdText.Append(" @Item_GQCode,");
            cmdText.Append(" @Item_DJCode,");
            cmdText.Append(" @Item_CPCode,");
            // The Item_GZ group mirrors the sixteen Item_GZ columns above in the same order, from
            // Item_GZ through Item_GZ15.
            cmdText.Append(" @Item_GZ,");
            cmdText.Append(" @Item_GZ1,");
            cmdText.Append(" @Item_GZ2,");
            cmdText.Append(" @Item_GZ3,");
            cmdText.Append(" @Item_GZ4,");
            cmdText.Append(" @Item_GZ5,");
            cmdText.Append(" @Item_GZ6,");
            cmdText.Append(" @Item_GZ7,");
            cmdText.Append(" @Item_GZ8,");
            cmdText.Append(" @Item_GZ9,");
            cmdText.Append(" @Item_GZ10,");
            cmdText.Append(" @Item_GZ11,");
            cmdText.Append(" @Item_GZ12,");
            cmdText.Append(" @Item_GZ13,");
            cmdText.Append(" @Item_GZ14,");
            cmdText.Append(" @Item_GZ15,");
            cmdText.Append(" @BD_Date,");
            cmdText.Append(" @BJ_Date,");
            cmdText.Append(" @XZ_Date,");
            cmdText.Append(" @GK_Date,");
            cmdText.Append(" @PZ_Date,");
            cmdText.Append(" @Item_BDCode,");
            cmdText.Append(" @Item_PZDW,");
            cmdText.Append(" @Item_BDState,");
            cmdText.Append(" @Item_ZFDate,");
            cmdText.Append(" @Item_ZFState,");
            cmdText.Append(" @Item_CFDW,");
            cmdText.Append(" @Item_CFDate,");
            cmdText.Append(" @Item_CFState,");
            cmdText.Append(" @Item_ZFPeople,");
            cmdText.Append(" @Item_SPDate,");
            cmdText.Append(" @Item_Type,");
            cmdText.Append(" @Item_PName,");
            cmdText.Append(" @Item_Length,");
            cmdText.Append(" @Item_Width,");
            cmdText.Append(" @Item_Height,");
            cmdText.Append(" @Item_Diameter,");
            cmdText.Append(" @Item_Spec,");
            cmdText.Append(" @Item_Place,");
            cmdText.Append(" @Item_Position,");
            cmdText.Append(" @Item_Position1,");
            cmdText.Append(" @Item_Address,");
            cmdText.Append(" @Item_Stype,");
            cmdText.Append(" @Item_Model,");
            cmdText.Append(" @Item_GKDate,");
            cmdText.Append(" @Item_ExtentValue,");
            cmdText.Append(" @Item_ReservoirValue,");
            cmdText.Append(" @Item_HouseSpec,");
            cmdText.Append(" @Item_Prestore,");
            cmdText.Append(" @Item_ProFile,");
            cmdText.Append(" @Item_Use,");
            cmdText.Append(" @Item_CLHDate,");
            cmdText.Append(" @Item_Lxr,");
            cmdText.Append(" @Item_LxTel,");
            cmdText.Append(" @Item_BZCode,");
            cmdText.Append(" @Item_Finish,");
            // The Item_GYQ placeholders, Item_GYQ through Item_GYQ15, follow the column order
            // above exactly. Inserting one out of sequence would shift values into the wrong GYQ
            // columns without any error.
            cmdText.Append(" @Item_GYQ,");
            cmdText.Append(" @Item_GYQ1,");
            cmdText.Append(" @Item_GYQ2,");
            cmdText.Append(" @Item_GYQ3,");
            cmdText.Append(" @Item_GYQ4,");
            cmdText.Append(" @Item_GYQ5,");
            cmdText.Append(" @Item_GYQ6,");
            cmdText.Append(" @Item_GYQ7,");
            cmdText.Append(" @Item_GYQ8,");
            cmdText.Append(" @Item_GYQ9,");
            cmdText.Append(" @Item_GYQ10,");
            cmdText.Append(" @Item_GYQ11,");
            cmdText.Append(" @Item_GYQ12,");
            cmdText.Append(" @Item_GYQ13,");
            cmdText.Append(" @Item_GYQ14,");
            cmdText.Append(" @Item_GYQ15,");
            cmdText.Append(" @Item_YT,");
            cmdText.Append(" @Item_YT1,");
            // Closes the VALUES list, mirroring the closing parenthesis of the column list. The
            // final entry takes no comma, so a new last placeholder must move this parenthesis.
            cmdText.Append(" @Item_YT2)");
            // The variable is typed as the provider-neutral DbCommand, so callers see the base
            // type even though the object is a SQLiteCommand. No parameters, transaction or
            // timeout are set here; all of that is left to the caller.
            DbCommand command = new SQLiteCommand();
            // The command uses aConn exactly as given. Since the object is a SQLiteCommand, the
            // connection passed in is expected to be the SQLite connection it will run on, opened
            // by the caller before execution.
            command.Connection = aConn;
            // The SQL text is fixed at this point. Later changes to parameter values need no
            // rebuild of the text, which is what allows one command to be reused for many rows.
            command.CommandText = cmdText.ToString();
            // The command goes back unexecuted. Nothing has touched the database yet, so a failure
            // in building the text cannot leave a row half-written.
            return command;
        }
        #endregion
    }
}
