using System.Runtime.CompilerServices;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Pro.Common;

namespace Editor.DalSQLite.EditorDB
{
	public partial class DMobileShortSublinks : DBasic, IMobileShortSublinks
	{
		/// <summary>
		/// Builds a SQLite "replace into" statement for the mobile short-sublink table and returns
		/// it as an unexecuted command on aConn. No parameters are added here, so the caller must
		/// add one for every placeholder before executing. SQLite treats a missing parameter as
		/// NULL rather than raising an error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DbCommand GetReplaceCommand(DbConnection aConn)
		{
			StringBuilder strSql = new StringBuilder();
            // On a primary-key or unique conflict, REPLACE deletes the existing row and inserts a
            // new one. Any column missing from this list gets its default value instead of keeping
            // its old one, so every stored column must appear below.
            strSql.Append("replace into " + JW_MobileShortSublinks.TableName + "(");
            // The columns are the table's declared ones (JW_MobileShortSublinks, in their order),
            // each placeholder "@" plus the column name, as DBasic.SetParameter names them.
            strSql.Append(string.Join(",", _Columns));
            strSql.Append(") values (");
            strSql.Append(string.Join(",", _Columns.Select(aColumn => "@" + aColumn)));
            strSql.Append(")");

			// The command is given the connection but does not open it. Opening the connection,
			// binding parameters and disposing the command are the caller's job.
			DbCommand cmd = new SQLiteCommand();
			cmd.Connection = aConn;
            cmd.CommandText = strSql.ToString();
			return cmd;
		}
    }
}
