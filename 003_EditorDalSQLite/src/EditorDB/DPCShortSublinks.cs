using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;
using Editor.Domain;
using Editor.Domain.EditorDB;
using Editor.DalInterface;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 数据层短子链接，数据层对象操作类。
    /// </summary>
    public partial class DPCShortSublinks : DBasic, IPCShortSublinks
    {   
        /// <summary>
        /// 获取插入某条短子链接对象的SQL命令。
        /// </summary>
        /// <param name="aConn">数据库连接。</param>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            StringBuilder aQryBuilder = new StringBuilder();
            // The column list is the table's declared columns (JW_PCShortSublinks, in their order);
            // each placeholder is "@" plus the column name, as DBasic.SetParameter names them.
            aQryBuilder.Append(@"INSERT INTO " + JW_PCShortSublinks.TableName + @" (");
            aQryBuilder.Append(string.Join(@",", _Columns));
            aQryBuilder.Append(@")");
            aQryBuilder.Append(@" VALUES (");
            aQryBuilder.Append(string.Join(@",", _Columns.Select(aColumn => @"@" + aColumn)));
            aQryBuilder.Append(@")");
            // No parameters are attached here. The caller fills Parameters before each run and can
            // reuse the command for many records by changing only the values.
            DbCommand aInsertCommand = new SQLiteCommand();
            // The connection is only assigned, not opened or checked. It must be open when the
            // command runs, and a null aConn fails only at that point.
            aInsertCommand.Connection = aConn;
            // The text is fixed once the command is built. Later changes to the constants do not
            // affect a command already returned.
            aInsertCommand.CommandText = aQryBuilder.ToString();
            // The caller owns the returned command and should dispose of it when done. The
            // connection is not disposed with it.
            return aInsertCommand;
        }
    }
}
