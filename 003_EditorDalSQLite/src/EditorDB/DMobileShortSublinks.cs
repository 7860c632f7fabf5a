using System.Data.Common;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.EditorDB;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// This object represents the properties and methods of a JW_MobileShortSublinks.
    /// </summary>
    public partial class DMobileShortSublinks : DBasic, IMobileShortSublinks
    {

        /// <summary>
        /// Gets the Insert DbCommand for the JW_MobileShortSublinks table.
        /// </summary>
        /// <returns>The current insert DbCommand</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            // The column list is the table's declared columns (JW_MobileShortSublinks, in their
            // order); each placeholder is "@" plus the column name, as DBasic.SetParameter names them.
            StringBuilder queryString = new StringBuilder();
            queryString.Append("INSERT INTO " + JW_MobileShortSublinks.TableName + " (");
            queryString.Append(string.Join(",", _Columns));
            queryString.Append(") VALUES (");
            queryString.Append(string.Join(",", _Columns.Select(aColumn => "@" + aColumn)));
            queryString.Append(")");

            // The command is created unbound to any transaction and with no parameters. Callers
            // must add every value the text expects before executing it. The caller also owns
            // disposing the command.
            DbCommand insertCommand = new SQLiteCommand();
            // The connection is only attached here, never opened, so its state must be handled by
            // the caller. Passing null leaves the command without a connection until one is set.
            insertCommand.Connection = aConn;
            // The text is fixed at this point. Later changes to queryString would not reach the
            // command, but none are made.
            insertCommand.CommandText = queryString.ToString();
            return insertCommand;
        }
    }
}
