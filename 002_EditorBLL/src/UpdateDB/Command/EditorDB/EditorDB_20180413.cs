/*
 * Supplies the EditorDB upgrade step registered in UpdateVersion under 30.10.09.701.20180413.0. It
 * returns three statements that delete every row of t_basic_ideaDesc, t_basic_wordDesc and
 * t_basic_unitDesc, and UpdateDBHelper runs them in list order inside its upgrade transaction.
 */
using Editor.DalSQLite.Manager;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.BLL.UpdateDB.Command.EditorDB
{
    public class EditorDB_20180413 : IUpdateCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> commands = new List<string>();

                string command1 = "delete from t_basic_ideaDesc";
                string command2 = "delete from t_basic_wordDesc";
                string command3 = "delete from t_basic_unitDesc";

                commands.Add(command1);
                commands.Add(command2);
                commands.Add(command3);

                return commands;
            }
            catch (Exception ex)
            {
                // On an exception the error is logged and null is returned; UpdateDBExecute skips
                // a null list rather than failing the upgrade.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
