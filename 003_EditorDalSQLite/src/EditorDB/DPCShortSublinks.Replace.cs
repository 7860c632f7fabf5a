/*
 * Builds a SQLite "replace into" command for the short-sublinks table, with 31 bracketed columns
 * and 31 matching named parameters. The command is bound to the caller's connection and returned
 * with no parameters attached. Before executing it, the caller must add a value for every @ name
 * listed here.
 */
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
            // The column list and the parameter list must keep the same order and count (31 each).
            // A new column needs both a bracketed name here and an @ placeholder below.
            StringBuilder oSBCmd = new StringBuilder();
	// SQLite REPLACE deletes any existing row that clashes on a primary or unique key and then
	// inserts the new one. A row that reuses an existing autoid therefore overwrites the old row
	// instead of failing.
	oSBCmd.Append("replace into " + JW_PCShortSublinks.TableName + "(");
	oSBCmd.Append("[autoid],");
	oSBCmd.Append("[shortsublinkid],");
	oSBCmd.Append("[shortsublinkname],");
	oSBCmd.Append("[shortsublinkofcnname],");
	oSBCmd.Append("[shortsublinkofenname],");
	oSBCmd.Append("[shortsublinkofjpname],");
	oSBCmd.Append("[supcodeid],");
	oSBCmd.Append("[supcodename],");
	oSBCmd.Append("[supcodeofcnname],");
	oSBCmd.Append("[supcodeofenname],");
	oSBCmd.Append("[supcodeofjpname],");
	oSBCmd.Append("[shortSublinkUserPGRP],");
	oSBCmd.Append("[shortSublinkUserId],");
	oSBCmd.Append("[shortSublinkUserAppPGRP],");
	oSBCmd.Append("[shortSublinkUserAppId],");
	oSBCmd.Append("[shortsublinkotv],");
	oSBCmd.Append("[startdate],");
	oSBCmd.Append("[enddate],");
	oSBCmd.Append("[scflag],");
	oSBCmd.Append("[callfunctionname],");
	oSBCmd.Append("[callcondition],");
	oSBCmd.Append("[callgoalstring],");
	oSBCmd.Append("[callpkg],");
	oSBCmd.Append("[callprocudre],");
	oSBCmd.Append("[shortmsg],");
	oSBCmd.Append("[longMsg],");
	oSBCmd.Append("[ordersequ],");
	oSBCmd.Append("[parenttablename],");
	oSBCmd.Append("[parenttableidentification],");
	oSBCmd.Append("[maketime],");
	// This single Append closes the column list and opens the values list.
	oSBCmd.Append("[makeuser]) values (");
	oSBCmd.Append("@autoid,");
	oSBCmd.Append("@shortsublinkid,");
	oSBCmd.Append("@shortsublinkname,");
	oSBCmd.Append("@shortsublinkofcnname,");
	oSBCmd.Append("@shortsublinkofenname,");
	oSBCmd.Append("@shortsublinkofjpname,");
	oSBCmd.Append("@supcodeid,");
	oSBCmd.Append("@supcodename,");
	oSBCmd.Append("@supcodeofcnname,");
	oSBCmd.Append("@supcodeofenname,");
	oSBCmd.Append("@supcodeofjpname,");
	oSBCmd.Append("@shortSublinkUserPGRP,");
	oSBCmd.Append("@shortSublinkUserId,");
	oSBCmd.Append("@shortSublinkUserAppPGRP,");
	oSBCmd.Append("@shortSublinkUserAppId,");
	oSBCmd.Append("@shortsublinkotv,");
	oSBCmd.Append("@startdate,");
	oSBCmd.Append("@enddate,");
	oSBCmd.Append("@scflag,");
	oSBCmd.Append("@callfunctionname,");
	oSBCmd.Append("@callcondition,");
	oSBCmd.Append("@callgoalstring,");
	oSBCmd.Append("@callpkg,");
	oSBCmd.Append("@callprocudre,");
	oSBCmd.Append("@shortmsg,");
	oSBCmd.Append("@longMsg,");
	oSBCmd.Append("@ordersequ,");
	oSBCmd.Append("@parenttablename,");
	oSBCmd.Append("@parenttableidentification,");
	oSBCmd.Append("@maketime,");
	oSBCmd.Append("@makeuser)");

            // No parameters or transaction are set here. Disposing the returned command is left to
            // the caller.
            DbCommand oCmd = new System.Data.SQLite.SQLiteCommand();
            oCmd.Connection = aConn;
            oCmd.CommandText = oSBCmd.ToString();
            return oCmd;
        }
    }
}
