/*
 * Removes, before an upload, the rows of nine local tables whose UUID is in a given list, with one
 * nested class per table. Every DeleteByTaskUuids builds one "contains" condition on that table's
 * UUID column and turns it into a delete command on the instance's aConn. It then executes that
 * command. The connection must be assigned to aConn before the call, since the command is created
 * for it. Any exception is logged and swallowed, so a caller cannot tell whether rows were
 * removed.
 */
using System;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;



namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        #region 为上传做准备

        //删除手机作品预上传数据
        private sealed partial class ConnectionHolder
        {
            /// <summary>
            /// Deletes phone-table rows whose UUID appears in taskUuid, through the connection held
            /// by this ConnectionHolder.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    // A single condition joined with And is the whole filter, so only the UUID
                    // match decides which rows go.
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    // The condition matches any row whose UUID equals one of the listed values, so
                    // one command removes all of them.
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.Phone.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Phone.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    // The command is bound to aConn here, so that connection decides which
                    // database is changed.
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.Phone.GetDeleteCommand(aConn, sqlWheres);

                    // Executes the delete; the affected-row count it may return is not used.
                    Editor.BLL.Factory.DalFactory.EditorDB.Phone.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    // Errors are only logged here, so a failed delete leaves the rows in place
                    // without signalling the caller.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Deletes sublink-table rows by UUID list in the same way as the phone removal.
        /// </summary>
        private sealed class SublinkRemover
        {
            /// <summary>
            /// Must be set before DeleteByTaskUuids is called; the delete command is created for
            /// this connection.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Filters on the Sublink table's UUID column; errors are logged and not rethrown.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Sublink.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.Sublink.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        //删除windows基础信息表预上传数据
        private sealed class WindowsRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Builds the UUID-list condition for JW_Windows and runs one delete; exceptions are
            /// only logged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.Windows.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.Windows.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.Windows.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        //删除攻略表预上传数据
        private sealed class GuidesRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Uses the Guides data access object and the JW_Guides UUID column; the result of the
            /// delete is not reported.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.Guides.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Guides.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.Guides.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.Guides.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        //删除清单页表预上传数据
        private sealed class ListsRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// One delete on the Lists table, restricted to rows whose UUID is in taskUuid.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.Lists.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.Lists.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.Lists.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Clears the links table rows for the given UUIDs.
        /// </summary>
        private sealed class LinksRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// One delete on the Links table, restricted to rows whose UUID is in taskUuid; errors
            /// are logged only.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.Links.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Links.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.Links.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.Links.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        //删除PC端短代码表预上传数据
        private sealed class PcShortSublinksRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Filters on JW_PCShortSublinks.UUID and deletes through the PCShortSublinks data
            /// access object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.PCShortSublinks.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.PCShortSublinks.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        //删除短代码表预上传数据
        private sealed class MobileShortSublinksRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Filters on JW_MobileShortSublinks.UUID and deletes through the MobileShortSublinks
            /// data access object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.MobileShortSublinks.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Clears the short-guides table rows for the given UUIDs.
        /// </summary>
        private sealed class ShortGuidesRemover
        {
            /// <summary>
            /// Connection the delete runs on; assign it before calling.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// One delete on the ShortGuides table, restricted to rows whose UUID is in taskUuid;
            /// exceptions are logged and swallowed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void DeleteByTaskUuids(List<long> taskUuid)
            {
                try
                {
                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                    Editor.Domain.SQL.Model.SqlWhere whereContain = Editor.BLL.Factory.DalFactory.EditorDB.ShortGuides.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_ShortGuides.UUID, taskUuid);
                    sqlWheres.Add(whereContain);
                    DbCommand dbCommand = Editor.BLL.Factory.DalFactory.EditorDB.ShortGuides.GetDeleteCommand(aConn, sqlWheres);

                    Editor.BLL.Factory.DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(dbCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        #endregion
    }
}
