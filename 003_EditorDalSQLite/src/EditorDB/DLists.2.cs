/*
 * Builds a SQLite upsert command for one row of the lists table, naming all 56 columns in a fixed
 * order and pairing each with a like-named @ parameter. The command comes back unexecuted and with
 * no parameter values, so the caller binds every placeholder and then runs it. Because SQLite's
 * REPLACE deletes any row that clashes on a unique key before inserting, a write with an existing
 * key overwrites that whole row.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.EditorDB;
using Pro.Common;

namespace Editor.DalSQLite.EditorDB
{
	public class DLists : DBasic, ILists, IBasic
	{
		/// <summary>
		/// Stops the JIT from inlining this method, so it keeps its own frame in stack traces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DbCommand GetReplaceCommand(DbConnection aConn)
		{
			// Square brackets quote the table name, so SQLite still accepts it if the name holds
			// spaces or matches a keyword.
			string text = "REPLACE INTO [";
			// The CRLF after each comma is layout only; SQLite ignores it, and it just makes the
			// logged SQL easier to read.
			text = text + JW_Lists.TableName + "] (" + "\r\n";
			text += "List_ID";
			text = text + ", " + "\r\n";
			text += "Status";
			text = text + ", " + "\r\n";
			text += "Name";
			text = text + ", " + "\r\n";
			text += "Note";
			text = text + ", " + "\r\n";
			text += "Content";
			text = text + ", " + "\r\n";
			text += "BackColor";
			text = text + ", " + "\r\n";
			text += "ListLevel";
			text = text + ", " + "\r\n";
			text += "Sequence";
			text = text + ", " + "\r\n";
			text += "ForeColor";
			text = text + ", " + "\r\n";
			text += "ImageBackColor";
			text = text + ", " + "\r\n";
			text += "ImageForeColor";
			text = text + ", " + "\r\n";
			text += "Image1";
			text = text + ", " + "\r\n";
			text += "Image2";
			text = text + ", " + "\r\n";
			text += "Image3";
			text = text + ", " + "\r\n";
			text += "Image4";
			text = text + ", " + "\r\n";
			text += "Image5";
			text = text + ", " + "\r\n";
			text += "ImageNote1";
			text = text + ", " + "\r\n";
			text += "ImageNote2";
			text = text + ", " + "\r\n";
			text += "ImageNote3";
			text = text + ", " + "\r\n";
			text += "ImageNote4";
			text = text + ", " + "\r\n";
			text += "ImageNote5";
			text = text + ", " + "\r\n";
			text += "Int1";
			text = text + ", " + "\r\n";
			text += "Int2";
			text = text + ", " + "\r\n";
			text += "Int3";
			text = text + ", " + "\r\n";
			text += "Int4";
			text = text + ", " + "\r\n";
			text += "Int5";
			text = text + ", " + "\r\n";
			text += "Str1";
			text = text + ", " + "\r\n";
			text += "Str2";
			text = text + ", " + "\r\n";
			text += "Str3";
			text = text + ", " + "\r\n";
			text += "Str4";
			text = text + ", " + "\r\n";
			text += "Str5";
			text = text + ", " + "\r\n";
			text += "Float1";
			text = text + ", " + "\r\n";
			text += "Float2";
			text = text + ", " + "\r\n";
			text += "Float3";
			text = text + ", " + "\r\n";
			text += "Float4";
			text = text + ", " + "\r\n";
			text += "Float5";
			text = text + ", " + "\r\n";
			text += "Date1";
			text = text + ", " + "\r\n";
			text += "Date2";
			text = text + ", " + "\r\n";
			text += "Date3";
			text = text + ", " + "\r\n";
			text += "Date4";
			text = text + ", " + "\r\n";
			text += "Date5";
			text = text + ", " + "\r\n";
			text += "Bool1";
			text = text + ", " + "\r\n";
			text += "Bool2";
			text = text + ", " + "\r\n";
			text += "Bool3";
			text = text + ", " + "\r\n";
			text += "Bool4";
			text = text + ", " + "\r\n";
			text += "Bool5";
			text = text + ", " + "\r\n";
			text += "Decimal1";
			text = text + ", " + "\r\n";
			text += "Decimal2";
			text = text + ", " + "\r\n";
			text += "Decimal3";
			text = text + ", " + "\r\n";
			text += "Decimal4";
			text = text + ", " + "\r\n";
			text += "Decimal5";
			text = text + ", " + "\r\n";
			// Reserve through SupervisorTime are the last four names in the list, and their
			// placeholders must keep the same order at the end of VALUES.
			text += "Reserve";
			text = text + ", " + "\r\n";
			text += "MemberId";
			text = text + ", " + "\r\n";
			text += "MemberTime";
			text = text + ", " + "\r\n";
			text += "SupervisorId";
			text = text + ", " + "\r\n";
			text += "SupervisorTime";
			// The closing parenthesis replaces the trailing comma, so the column list ends without
			// a dangling separator.
			text = text + ") " + "\r\n";
			// Placeholders match columns by position, not by name: 56 names above need 56
			// placeholders here. A column added to only one list makes SQLite reject the statement
			// for a count mismatch.
			text += "VALUES (@List_ID, @Status, @Name, @Note, @Content, @BackColor, @ListLevel, @Sequence, @ForeColor, @ImageBackColor, @ImageForeColor, @Image1, @Image2, @Image3, @Image4, @Image5, @ImageNote1, @ImageNote2, @ImageNote3, @ImageNote4, @ImageNote5, @Int1, @Int2, @Int3, @Int4, @Int5, @Str1, @Str2, @Str3, @Str4, @Str5, @Float1, @Float2, @Float3, @Float4, @Float5, @Date1, @Date2, @Date3, @Date4, @Date5, @Bool1, @Bool2, @Bool3, @Bool4, @Bool5, @Decimal1, @Decimal2, @Decimal3, @Decimal4, @Decimal5, @Reserve, @MemberId, @MemberTime, @SupervisorId, @SupervisorTime);";
			// The command only gets its connection and text; opening the connection, any
			// transaction, parameter values and execution are left to the caller.
			return new SQLiteCommand
			{
				Connection = aConn,
				CommandText = text
			};
		}
	}
}
