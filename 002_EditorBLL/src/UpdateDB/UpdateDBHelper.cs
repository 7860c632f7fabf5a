/*
 * Brings each account's local database files up to the newest registered schema version. The
 * public overloads turn one or many accounts into two keys per account ID, one for EditorDB and
 * one for EditorReport, and the list overload processes those keys in parallel. For each key whose
 * file exists, the stored app_version is read from t_basic_info, every registered command whose
 * version key compares newer is collected, and those commands plus the new version are written in
 * one transaction. The public entry points log failures and return false instead of throwing.
 */
using Editor.DalSQLite.Manager;
using Privonex.MainSDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Editor.Domain.Common;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.BLL.UpdateDB.Command;
using System.IO;
using Editor.Domain.CommEnum;
using Bootstrap2;

namespace Editor.BLL.UpdateDB
{
    public class UpdateDBHelper
    {
        /// <summary>
        /// 根据账户权限信息及版本检测临时存储的数据库版本,如果版本不符合则更新表结构
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ToUpdateDB(List<ResGetAccList> aAccountList)
        {
            try
            {
                // No accounts means nothing to upgrade, which counts as success.
                if (aAccountList == null || aAccountList.Count == 0) return true;

                List<DBKey> dbKeys = new List<DBKey>();
                foreach (ResGetAccList item in aAccountList)
                {
                    // Both keys share the account ID as text and differ only in database type, so
                    // the editor file and the report file of each account are checked separately.
                    DBKey editorDBKey = new DBKey();
                    editorDBKey.DBType = EDBType.EditorDB;
                    editorDBKey.Key = item.AccID.ToString();
                    dbKeys.Add(editorDBKey);

                    DBKey editorReportKey = new DBKey();
                    editorReportKey.DBType = EDBType.EditorReport;
                    editorReportKey.Key = item.AccID.ToString();
                    dbKeys.Add(editorReportKey);
                }

                return ToUpdateDB(dbKeys);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 根据账户权限信息及版本检测临时存储的数据库版本,如果版本不符合则更新表结构
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ToUpdateDB(ResGetAccList aAccount)
        {
            try
            {
                // A null account is treated as nothing to upgrade and reports success.
                if (aAccount == null) return true;

                List<DBKey> dbKeys = new List<DBKey>();
                DBKey editorDBKey = new DBKey();
                editorDBKey.DBType = EDBType.EditorDB;
                editorDBKey.Key = aAccount.AccID.ToString();
                dbKeys.Add(editorDBKey);

                DBKey editorReportKey = new DBKey();
                editorReportKey.DBType = EDBType.EditorReport;
                editorReportKey.Key = aAccount.AccID.ToString();
                dbKeys.Add(editorReportKey);

                return ToUpdateDB(dbKeys);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 根据账户权限信息及版本检测临时存储的数据库版本,如果版本不符合则更新表结构
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ToUpdateDB(List<DBKey> aAccount)
        {
            try
            {
                //更新结果
                bool updateResult = true;

                // An empty key list reports success without touching any file.
                if (aAccount == null || aAccount.Count == 0) return true;

                // Keys are upgraded concurrently, each with its own DBHelper. Each key is a
                // separate file, so one key's failure does not stop the others.
                Parallel.ForEach(aAccount, (taskKey) =>
                {
                    try
                    {
                        //更新结果
                        if (!ToUpdateDB(taskKey))
                            updateResult = false;
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                });

                // updateResult is only ever set to false inside the loop, so concurrent writes
                // agree, and the result is true only when every key reported success; an exception
                // escaping one key is logged without changing the flag.
                return updateResult;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 检测库表是否需要升级
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ToUpdateDB(DBKey aAccount)
        {
            try
            {
                string tempPath = DBFileManager.GetDatabasePath(aAccount);
                //数据库文件不存在时无需升级
                if (String.IsNullOrEmpty(tempPath) || !File.Exists(tempPath))
                    return true;

                // When the row is missing or unreadable, GetDBVersion returns the baseline
                // 30.10.09.701.20170831.0, so such a file receives every command keyed above that
                // baseline.
                string dbVersion = GetDBVersion(aAccount);  //存储内容的表存入的版本 

                List<IUpdateCommand> updateCommands = new List<IUpdateCommand>();
                // newVersion starts at the stored version and ends as the largest selected key.
                string newVersion = dbVersion;  //升级后存入的版本

                //遍历需要更新的命令
                foreach (KeyValuePair<string, IUpdateCommand> item in GetUpdateCommands(aAccount))
                {
                    //如果更新版本高于数据库版本则加入更新命令
                    if (UPdateDBVersion(item.Key, dbVersion) > 0)
                    {
                        // Example: with a stored 30.10.09.701.20180413.0, the keys from 20180419.0
                        // through 20181123.0 are selected, and newVersion ends at
                        // 30.10.09.701.20181123.0 whatever order the dictionary yields them in,
                        // because each key is compared against the running maximum.
                        updateCommands.Add(item.Value);
                        if (UPdateDBVersion(item.Key, newVersion) > 0)
                            newVersion = item.Key;
                    }
                }

                //没有需要更新的命令
                if (updateCommands.Count == 0)
                    return true;

                // All pending commands for one file, and the newest of their versions stored as
                // app_version, run in a single transaction, so a failure leaves that file at its
                // old version.
                return UpdateDBExecute(aAccount, updateCommands, newVersion);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and count as failure for this key only. These include a
                // non-numeric version part rejected by long.Parse and the null-key exception from
                // GetUpdateCommands.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs each command's statements, in list order, on one connection inside a transaction
        /// opened before the try, then records aVersion. Commit happens only after every statement
        /// succeeds, any exception inside the try rolls back, and once inside the try the writer is
        /// released in every case. An exception thrown by BeginTransaction itself reaches the
        /// caller's catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool UpdateDBExecute(DBKey aAccount, List<IUpdateCommand> aUpdateCommands, string aVersion)
        {
            //开启事务
            DBHelper dbHelper = new DBHelper(aAccount);
            dbHelper.BeginTransaction();
            try
            {
                // One command object is reused for every statement; only CommandText changes
                // between executions.
                var commm = dbHelper.Conn.CreateCommand();
                commm.Connection = dbHelper.Conn;
                //遍历命令
                foreach (IUpdateCommand updateCommand in aUpdateCommands)
                {
                    List<string> commands = updateCommand.GetCommand(aAccount);
                    // A command that returned null after logging an error, or returned no
                    // statements, adds nothing and does not fail the upgrade.
                    if (commands != null && commands.Count > 0)
                    {
                        foreach (string command in commands)
                        {
                            commm.CommandText = command;
                            commm.ExecuteNonQuery();
                        }
                    }
                }

                //存入升级后的版本
                commm.CommandText = "REPLACE INTO t_basic_info (key, content) VALUES ('app_version', @content)";
                // The parameter is added only after all upgrade statements have run, so none of
                // them carries it.
                var versionParam = commm.CreateParameter();
                versionParam.ParameterName = "@content";
                versionParam.Value = aVersion;
                commm.Parameters.Add(versionParam);
                commm.ExecuteNonQuery();

                dbHelper.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Rolling back discards both the schema statements and the version row written in
                // this transaction.
                dbHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                dbHelper.ReleaseWriter();
            }
        }


        /// <summary>
        /// Reads app_version from t_basic_info. ExecuteScalar yields null when there is no row and
        /// DBNull when the column is NULL; DBNull's ToString is empty, so the check below catches
        /// both cases.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetDBVersion(DBKey aAccount)
        {
            try
            {
                DBHelper dbHelper = new DBHelper(aAccount);
                var commm = dbHelper.Conn.CreateCommand();

                commm.CommandText = "select content from t_basic_info where key = 'app_version'";
                object valObj = commm.ExecuteScalar();
                if (valObj == null || String.IsNullOrEmpty(valObj.ToString()))
                {
                    ServiceLocator.GetLogParent().Print.Error(aAccount.ToString() + ": 数据库里面app_version不存在！");
                    // This fallback and the one in the catch both return the lowest version key
                    // registered in UpdateVersion, so a file without a readable version is treated
                    // as being at that baseline.
                    return "30.10.09.701.20170831.0";
                }

                return valObj.ToString();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return "30.10.09.701.20170831.0";
            }
        }

        /// <summary>
        /// Returns a positive value when aUpdateVersion is newer than aDBVersion, a negative value
        /// when it is older, and 0 when they are equal or either one is empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int UPdateDBVersion(string aUpdateVersion, string aDBVersion)
        {
            if (String.IsNullOrEmpty(aUpdateVersion) || String.IsNullOrEmpty(aDBVersion)) return 0;

            // The versions have six numeric parts ("30.10.09.701.20180413.0"), more than
            // System.Version takes, so they are compared part by part as numbers; a missing part
            // counts as 0.
            long[] v1 = aUpdateVersion.Split('.').Select(long.Parse).ToArray();
            long[] v2 = aDBVersion.Split('.').Select(long.Parse).ToArray();
            for (int i = 0; i < Math.Max(v1.Length, v2.Length); i++)
            {
                // Example: comparing 30.10.09.701.20180419.0 with 30.10.09.701.20180413.0, the
                // parts 30, 10, 9 and 701 match, then 20180419 against 20180413 gives 1. Parts are
                // compared as numbers, so 09 and 9 are equal.
                int compare = (i < v1.Length ? v1[i] : 0).CompareTo(i < v2.Length ? v2[i] : 0);
                if (compare != 0) return compare;
            }
            return 0;
        }

        /// <summary>
        /// Maps a key's database type to its version-keyed command table in UpdateVersion. A null
        /// key throws, and any other type gets a new empty table, so files of that type are never
        /// upgraded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Dictionary<string, IUpdateCommand> GetUpdateCommands(DBKey aDBKey)
        {
            if (aDBKey == null) throw new Exception("aDBKey错误");
            switch (aDBKey.GetDBType())
            {
                case EDBType.EditorDB: return UpdateVersion.Version_EditorDB;
                case EDBType.EditorReport: return UpdateVersion.Version_EditorReport;
                default: return new Dictionary<string, IUpdateCommand>();
            }
        }
    }
}
