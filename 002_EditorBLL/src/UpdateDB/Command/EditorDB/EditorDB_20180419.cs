/*
 * Supplies the EditorDB upgrade step keyed 30.10.09.701.20180419.0, returning two statements that
 * set status to 1 on every row of t_basic_ideaDesc and t_basic_unitDesc.
 */
using Editor.DalSQLite.Manager;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB.Command.EditorDB
{
   public class EditorDB_20180419: IUpdateCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                // The list order is the order UpdateDBExecute runs the statements, on one
                // connection in one transaction.
                List<string> commands = new List<string>();

                string command1 = "UPDATE t_basic_ideaDesc SET status=1;";
                string command2 = "UPDATE t_basic_unitDesc SET status=1;";

                commands.Add(command1);
                commands.Add(command2);

                return commands;
            }
            catch (Exception ex)
            {
                // A null return is skipped by UpdateDBExecute like an empty list.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
