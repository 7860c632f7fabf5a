/*
 * Builds one SQLite REPLACE statement for the table named by JW_MobileShortSublinks.TableName and
 * returns it as a command bound to the caller's connection, without running it. The column list
 * and the values list are built in the same order, with 58 entries each, so the n-th placeholder
 * fills the n-th column. Some names are literals, some come from shared column constants and the
 * rest from a text lookup keyed by number. No parameters are attached here, so the caller must add
 * a value for every placeholder, then execute and dispose the command.
 */
using System.Runtime.CompilerServices;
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
		/// Tells the JIT never to inline this method; it has no effect on the SQL text produced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DbCommand GetReplaceCommand(DbConnection aConn)
		{
			// The statement is appended piece by piece, so every column entry must end in a comma
			// except the last one, which closes the list.
			StringBuilder strSql = new StringBuilder();
            // In SQLite, REPLACE INTO deletes any existing row whose primary or unique key clashes
            // with the new values and then inserts the new row. It therefore overwrites the whole
            // row, and any column missing from this list takes its default rather than keeping its
            // old value.
            strSql.Append("replace into " + JW_MobileShortSublinks.TableName + "(");
            strSql.Append("ProjectID,");
			strSql.Append("PublicationPriID,");
			strSql.Append("SublinkPriID,");
			strSql.Append("PublicationTitle,");
			strSql.Append("IssueTitle,");
			strSql.Append("ArticleTitle,");
			strSql.Append("TransTitle,");
			strSql.Append("XTitle,");
			strSql.Append("CTitle,");
			strSql.Append("ETitle,");
			strSql.Append("FTitle,");
			strSql.Append("SubjectPriID,");
			strSql.Append("AbbreviateTitle,");
			strSql.Append("SeqNum,");
			strSql.Append("CreateTime,");
			strSql.Append("ModifyTime,");
			strSql.Append("LockUser,");
			strSql.Append("LockTime,");
			strSql.Append("OperateUser,");
			// These column names come from shared constants. The placeholders built further down
			// prefix the same constants with "@", so a parameter named "@" + ColumnMobile.Depth
			// binds to the Depth entry here.
			strSql.Append(ColumnMobile.TitleLevel + ",");
			strSql.Append(ColumnMobile.Depth + ",");
			strSql.Append(ColumnMobile.TitleTag + ",");
			strSql.Append(ColumnMobile.Editor + ",");
			strSql.Append(ColumnMobile.Checker + ",");
			strSql.Append(ColumnMobile.Content + ",");
			strSql.Append(Column.CoverStatus + ",");
			strSql.Append(ColumnMobile.NameCheck + ",");
			strSql.Append(ColumnMobile.Category + ",");
			strSql.Append(ColumnMobile.AbstractTitle + ",");
			strSql.Append(ColumnMobile.CoverTime + ",");
			// The last 28 column names are fetched from the lookup by key. Each one pairs by
			// position with the 28 placeholder entries in the values list, so adding, removing or
			// moving one here needs the same change there.
			strSql.Append(StringTable.SqlTextLookup.Get(27972) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(27984) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28036) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28050) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28070) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28082) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28134) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28148) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28168) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28180) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28232) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28246) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28266) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28278) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28330) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28344) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28364) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28376) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28428) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28442) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28462) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28474) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28530) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28546) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28568) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(28582) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(6156) + ",");
			// This last column has no trailing comma because the column list closes right after
			// it.
			strSql.Append(StringTable.SqlTextLookup.Get(1180));
            strSql.Append(") values (");
            // The placeholders for the 19 literal columns use a P_ prefix in upper case. The
            // caller's parameters must use these exact names, not the column names.
            strSql.Append("@P_PROJECTID,");
			strSql.Append("@P_PUBLICATIONPRIID,");
			strSql.Append("@P_SUBLINKPRIID,");
			strSql.Append("@P_PUBLICATIONTITLE,");
			strSql.Append("@P_ISSUETITLE,");
			strSql.Append("@P_ARTICLETITLE,");
			strSql.Append("@P_TRANSTITLE,");
			strSql.Append("@P_XTITLE,");
			strSql.Append("@P_CTITLE,");
			strSql.Append("@P_ETITLE,");
			strSql.Append("@P_FTITLE,");
			strSql.Append("@P_SUBJECTPRIID,");
			strSql.Append("@P_ABBREVIATETITLE,");
			strSql.Append("@P_SEQNUM,");
			strSql.Append("@P_CREATETIME,");
			strSql.Append("@P_MODIFYTIME,");
			strSql.Append("@P_LOCKUSER,");
			strSql.Append("@P_LOCKTIME,");
			strSql.Append("@P_OPERATEUSER,");
			strSql.Append("@" + ColumnMobile.TitleLevel + ",");
			strSql.Append("@" + ColumnMobile.Depth + ",");
			strSql.Append("@" + ColumnMobile.TitleTag + ",");
			strSql.Append("@" + ColumnMobile.Editor + ",");
			strSql.Append("@" + ColumnMobile.Checker + ",");
			strSql.Append("@" + ColumnMobile.Content + ",");
			strSql.Append("@" + Column.CoverStatus + ",");
			strSql.Append("@" + ColumnMobile.NameCheck + ",");
			strSql.Append("@" + ColumnMobile.Category + ",");
			strSql.Append("@" + ColumnMobile.AbstractTitle + ",");
			strSql.Append("@" + ColumnMobile.CoverTime + ",");
			// The placeholder text for the lookup-named columns is also fetched by key, so the
			// caller must supply parameters named exactly as these entries read.
			strSql.Append(StringTable.SqlTextLookup.Get(29008) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29022) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29080) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29096) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29118) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29132) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29190) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29206) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29228) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29242) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29300) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29316) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29338) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29352) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29410) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29426) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29448) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29462) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29520) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29536) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29558) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29572) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29634) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29652) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29676) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(29692) + ",");
			strSql.Append(StringTable.SqlTextLookup.Get(8988) + ",");
			// This entry closes the values list with ")". The next line appends more lookup text
			// after that parenthesis to finish the statement.
			strSql.Append(StringTable.SqlTextLookup.Get(1256) + ")");
			strSql.Append(StringTable.SqlTextLookup.Get(1074));

			// The command is always a SQLiteCommand, whatever DbConnection type is passed, so
			// aConn is expected to be an SQLite connection. The caller owns the returned command.
			DbCommand cmd = new SQLiteCommand();
			cmd.Connection = aConn;
            cmd.CommandText = strSql.ToString();
			return cmd;
		}
    }
}
