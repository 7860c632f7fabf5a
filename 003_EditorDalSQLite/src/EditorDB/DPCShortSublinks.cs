/*
 * Builds the parameterized SQLite INSERT statement for the short-sublink table and wraps it in a
 * command bound to a caller's connection. The column list and the VALUES list are written from the
 * same JW_PCShortSublinks name constants in the same order, so the n-th column always pairs with
 * the n-th placeholder. The returned command carries SQL text only; the caller must add a
 * parameter for each placeholder and execute it.
 */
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
            // One builder holds the whole statement, so the thirty-two column names and the
            // thirty-two placeholders end up in a single CommandText string.
            StringBuilder aQryBuilder = new StringBuilder();
            // The table name and column names go into the SQL unquoted, so each constant must be
            // usable as a bare SQLite identifier.
            aQryBuilder.Append(@"INSERT INTO " + JW_PCShortSublinks.TableName + @" (");
            // The key column comes first in both lists. Moving any column here without moving its
            // placeholder below would store values in the wrong columns.
            aQryBuilder.Append(JW_PCShortSublinks.F_ID);
            aQryBuilder.Append(@",");
            // This column and the next one have non-ASCII names. They are appended as they stand
            // and also become part of their parameter names.
            aQryBuilder.Append(JW_PCShortSublinks.C_T_PC数据资料);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_T_PC数据资料_ID);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_Title);
            aQryBuilder.Append(@",");
            // Both timestamp columns are inserted from parameters and are not defaulted in this
            // SQL, so the caller supplies creation and modification times.
            aQryBuilder.Append(JW_PCShortSublinks.C_TimeCreate);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_TimeModify);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_Status);
            aQryBuilder.Append(@",");
            // This is the first of seven PC columns (title, pic, desc, url, file, sort file,
            // claim). The WAP group below repeats the same seven in the same order.
            aQryBuilder.Append(JW_PCShortSublinks.C_PCTitle);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_PCPic);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_PCDesc);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_PCUrl);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_PCFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_PCSortFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_PCClaim);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPTitle);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPPic);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPDesc);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPUrl);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPSortFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_WAPClaim);
            aQryBuilder.Append(@",");
            // Five code columns follow (QR, param, WML, SMS, bar). Each needs its own matching
            // parameter.
            aQryBuilder.Append(JW_PCShortSublinks.C_CodeQR);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_CodeParam);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_CodeWML);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_CodeSMS);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_CodeBar);
            aQryBuilder.Append(@",");
            // These are the three sort columns. Order matters only for pairing with the VALUES
            // list, not for SQLite itself.
            aQryBuilder.Append(JW_PCShortSublinks.C_SortType);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_SortAttr);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_SortSubject);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_ShortLink);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(JW_PCShortSublinks.C_OldIndex);
            aQryBuilder.Append(@",");
            // This is the last column, so no comma follows it. A trailing comma here would make
            // the statement fail to parse.
            aQryBuilder.Append(JW_PCShortSublinks.C_IsLinkCode);
            aQryBuilder.Append(@")");
            // From here on the placeholder list mirrors the column list one-for-one, which keeps
            // the count at thirty-two on each side.
            aQryBuilder.Append(@" VALUES (");
            // Each placeholder is "@" plus the column constant, so column X gets parameter @X. The
            // caller's parameter names must match exactly or SQLite will not bind them.
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.F_ID);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_T_PC数据资料);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_T_PC数据资料_ID);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_Title);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_TimeCreate);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_TimeModify);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_Status);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCTitle);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCPic);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCDesc);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCUrl);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCSortFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_PCClaim);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPTitle);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPPic);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPDesc);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPUrl);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPSortFile);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_WAPClaim);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_CodeQR);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_CodeParam);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_CodeWML);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_CodeSMS);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_CodeBar);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_SortType);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_SortAttr);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_SortSubject);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_ShortLink);
            aQryBuilder.Append(@",");
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_OldIndex);
            aQryBuilder.Append(@",");
            // This placeholder closes the list and pairs with the last column above.
            aQryBuilder.Append(@"@" + JW_PCShortSublinks.C_IsLinkCode);
            aQryBuilder.Append(@")");
            // A SQLite command is created directly, even though the return type is the
            // provider-neutral DbCommand. Callers can treat it through the base class.
            DbCommand aInsertCommand = new SQLiteCommand();
            // The command uses the caller's connection and does not open it, so the connection
            // must be open before execution. Any transaction also has to be set by the caller.
            aInsertCommand.Connection = aConn;
            // No parameters are attached here. Executing the command as returned leaves every
            // placeholder unbound.
            aInsertCommand.CommandText = aQryBuilder.ToString();
            // The caller owns the returned command and is responsible for disposing it.
            return aInsertCommand;
        }
    }
}
