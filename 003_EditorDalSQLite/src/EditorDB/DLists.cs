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
            // Builds an INSERT for one row of the list table. The column list and the VALUES list
            // must stay in the same order and have the same count, because SQLite pairs them by
            // position. A column added to one list and not the other makes the statement fail or
            // put values into the wrong columns.
            StringBuilder lStr = new StringBuilder();
            lStr.Append("INSERT INTO " + Editor.Domain.EditorDB.JW_Lists.TableName + "(");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.UUID + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ID + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.PlanUUID + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.PlanID + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.GroupUUID + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.GroupID + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ConflictsStatus + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.RepeatStatus + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.OnlineStatus + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.LocalStatus + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Tag + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.TagBak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Pause + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.PauseBak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Repeat + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.RepeatBak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title1 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title1Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description1 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description1Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text1 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text1Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url1 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url1Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle1 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle1Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title2 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title2Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description2 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description2Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text2 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text2Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url2 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url2Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle2 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle2Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title3 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title3Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description3 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description3Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text3 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text3Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url3 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url3Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle3 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle3Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title4 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title4Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description4 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description4Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text4 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text4Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url4 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url4Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle4 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle4Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title5 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title5Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description5 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description5Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text5 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text5Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url5 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url5Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle5 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle5Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title6 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Title6Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description6 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Description6Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text6 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Text6Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url6 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Url6Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle6 + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.ClickTitle6Bak + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.Cause + ",");
            lStr.Append("     " + Editor.Domain.EditorDB.JW_Lists.LastUpdateTime);
            lStr.Append(")VALUES(");
            // The placeholder names are matched by name when parameters are bound, so every @NAME
            // here needs a parameter with exactly that name.
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.UUID + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ID + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.PlanUUID + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.PlanID + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.GroupUUID + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.GroupID + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ConflictsStatus + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.RepeatStatus + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.OnlineStatus + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.LocalStatus + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Tag + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.TagBak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Pause + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.PauseBak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Repeat + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.RepeatBak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title1 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title1Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description1 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description1Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text1 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text1Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url1 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url1Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle1 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle1Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title2 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title2Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description2 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description2Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text2 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text2Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url2 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url2Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle2 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle2Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title3 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title3Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description3 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description3Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text3 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text3Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url3 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url3Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle3 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle3Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title4 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title4Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description4 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description4Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text4 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text4Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url4 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url4Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle4 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle4Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title5 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title5Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description5 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description5Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text5 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text5Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url5 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url5Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle5 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle5Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title6 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Title6Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description6 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Description6Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text6 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Text6Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url6 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Url6Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle6 + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.ClickTitle6Bak + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.Cause + ",");
            lStr.Append("     @" + Editor.Domain.EditorDB.JW_Lists.LastUpdateTime);
            lStr.Append(")");
            // The command has no parameters yet. The caller must add and fill every placeholder
            // before it runs the command.
            DbCommand lCmd = new SQLiteCommand();
            // The command is bound to the caller's connection and does not open or close it. The
            // caller owns both the connection and the returned command.
            lCmd.Connection = aConn;
            lCmd.CommandText = lStr.ToString();
            return lCmd;
        }
        #endregion
        #endregion
    }

}
