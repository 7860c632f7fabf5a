using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Pro.Common;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DPCShortSublinks: Basic.DBasic,IPCShortSublinks
    {
         [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetReplaceCommand(DbConnection aConn)
        {
            StringBuilder oSBCmd = new StringBuilder();
	// SQLite "replace into" deletes any row that clashes on a primary key or unique constraint,
	// then inserts this one, so every column not listed here falls back to its default.
	// The columns are the table's declared ones (JW_PCShortSublinks), one placeholder each.
	oSBCmd.Append("replace into " + JW_PCShortSublinks.TableName + "(");
	oSBCmd.Append(string.Join(",", _Columns.Select(aColumn => "[" + aColumn + "]")));
	oSBCmd.Append(") values (");
	oSBCmd.Append(string.Join(",", _Columns.Select(aColumn => "@" + aColumn)));
	oSBCmd.Append(")");

            // Only CommandText is set; the caller must add a parameter for every @ name before
            // executing, or SQLite binds the missing ones as NULL.
            DbCommand oCmd = new System.Data.SQLite.SQLiteCommand();
            // The command uses the caller's connection and does not open it, so the caller must
            // open it and dispose of both.
            oCmd.Connection = aConn;
            oCmd.CommandText = oSBCmd.ToString();
            return oCmd;
        }
    }
}
