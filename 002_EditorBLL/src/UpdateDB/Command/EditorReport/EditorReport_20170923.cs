/*
 * Supplies the EditorReport upgrade step registered under 30.10.09.701.20170831.0, whose list
 * holds a single empty command text.
 */
using Editor.DalSQLite.Manager;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB.Command.EditorReport
{
    public class EditorReport_20170923 : IUpdateCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> commands = new List<string>();
                string command = "";
                // Because the list is neither null nor empty, UpdateDBExecute passes this one
                // entry to ExecuteNonQuery as it stands.
                commands.Add(command);
                return commands;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
