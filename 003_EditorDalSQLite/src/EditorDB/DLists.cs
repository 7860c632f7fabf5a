/*
 * Builds, without running it, a SQLite command whose text inserts one row into the table named by
 * JW_Lists.TableName, pairing 24 columns by position with named placeholders. Only the connection
 * and text are set, so parameter values must be bound before execution.
 */
using System.Text;
using System.Data.Common;
using System.Data.SQLite;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DLists : Editor.DalSQLite.Basic.DBasic, Editor.DalInterface.EditorDB.ILists, Editor.DalInterface.Basic.IBasic
    {
        #region  Reflection Help
        #region Insert
        /// <summary>
        /// 获取插入命令
        /// </summary>
        /// <param name="aConn">连接对象</param>
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            StringBuilder lStr = new StringBuilder();
            // The table name is concatenated from a constant rather than bound, since SQL
            // parameters can only stand for values.
            lStr.Append("INSERT INTO " + Editor.Domain.EditorDB.JW_Lists.TableName + "(");
            lStr.Append("     CheckMan,");
            lStr.Append("     CheckOpinion,");
            lStr.Append("     CheckTime,");
            lStr.Append("     ModifyTime,");
            lStr.Append("     CreateTime,");
            lStr.Append("     BomNode_ID,");
            lStr.Append("     BomID,");
            lStr.Append("     FatherItemID,");
            lStr.Append("     FatherItemNumber,");
            lStr.Append("     SonItemID,");
            lStr.Append("     SonItemNumber,");
            lStr.Append("     SonItemName,");
            lStr.Append("     Quantity,");
            lStr.Append("     Waste,");
            lStr.Append("     BomLevel,");
            lStr.Append("     Cell,");
            lStr.Append("     Remark,");
            lStr.Append("     Creator,");
            lStr.Append("     Modifier,");
            lStr.Append("     Source,");
            lStr.Append("     Status,");
            lStr.Append("     Deleted,");
            lStr.Append("     _Version,");
            // The last column and last placeholder carry no trailing comma, so a new column must
            // keep the comma pattern or SQLite rejects the statement.
            lStr.Append("     Project");
            // Each placeholder must sit at the same position as its column, e.g. fifth column
            // CreateTime takes fifth value @CREATETIME; swapping lines would store values in the
            // wrong columns.
            lStr.Append(")VALUES(");
            lStr.Append("     @CHECKMAN,");
            lStr.Append("     @CHECKOPINION,");
            lStr.Append("     @CHECKTIME,");
            lStr.Append("     @MODIFYTIME,");
            lStr.Append("     @CREATETIME,");
            lStr.Append("     @BOMNODE_ID,");
            lStr.Append("     @BOMID,");
            lStr.Append("     @FATHERITEMID,");
            lStr.Append("     @FATHERITEMNUMBER,");
            lStr.Append("     @SONITEMID,");
            lStr.Append("     @SONITEMNUMBER,");
            lStr.Append("     @SONITEMNAME,");
            lStr.Append("     @QUANTITY,");
            lStr.Append("     @WASTE,");
            lStr.Append("     @BOMLEVEL,");
            lStr.Append("     @CELL,");
            lStr.Append("     @REMARK,");
            lStr.Append("     @CREATOR,");
            lStr.Append("     @MODIFIER,");
            lStr.Append("     @SOURCE,");
            lStr.Append("     @STATUS,");
            lStr.Append("     @DELETED,");
            lStr.Append("     @_VERSION,");
            lStr.Append("     @PROJECT");
            lStr.Append(")");
            // The connection is assigned but not opened, and no transaction is attached, so the
            // caller controls both.
            DbCommand lCmd = new SQLiteCommand();
            lCmd.Connection = aConn;
            lCmd.CommandText = lStr.ToString();
            return lCmd;
        }
        #endregion
        #endregion
    }

}
