/*
 * Keeps one cached, open SQLite connection per database key and also hands out uncached
 * connections, deletes a database file or empties all its tables. GetConn looks up the key's
 * string form under a lock: it reopens a cached connection that is not open, or builds the file
 * path through DBFileManager, creates the file from its template when it is missing, and caches
 * the newly opened connection. CloseConn closes, disposes and drops the cached entry.
 * DeleteDatabase depends on that order: it clears readers by connection string, closes the cached
 * connection, forces collection, then deletes the file.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using Editor.DalInterface.Manager;
using Editor.Domain.Common;
using System.Data.Common;
using Pro.Common;

namespace Editor.DalSQLite.Manager
{
    public class DBConnManager : IDBConnManager
    {
        /// <summary>
        /// key = key.toString(), value = SQLiteConnection
        /// </summary>
        private Dictionary<string, SQLiteConnection> _DictConn;


        private readonly object _SyncObj;
        private readonly string _ConnStringFmt;

        public DBConnManager()
        {
            _DictConn = new Dictionary<string, SQLiteConnection>();
            // The object returned here serves only as the lock target for _DictConn.
            _SyncObj = MyTools.NewGuid();
            // The {0} placeholder receives the full database file path from
            // DBFileManager.GetDatabasePath.
            _ConnStringFmt = @"Data Source={0};Cache=Shared;version=3;datetimeformat=CurrentCulture;";
        }


        /// <summary>
        /// 断开连接
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public void CloseConn(DBKey aKey)
        {
            // Keys are compared by their string form, so two DBKey values with the same ToString
            // share one cached connection.
            string lKey = aKey.ToString();     //数据库key
            lock (_SyncObj)
            {
                if (_DictConn.ContainsKey(lKey))
                {
                    SQLiteConnection lSqlConn = _DictConn[lKey];
                    if (lSqlConn != null)
                    {
                        if (lSqlConn.State != ConnectionState.Closed)
                        {
                            lSqlConn.Close();
                        }

                        // Dispose runs only if Close actually reached the Closed state, but the
                        // entry is removed below in either case.
                        if (lSqlConn.State == ConnectionState.Closed)
                        {
                            lSqlConn.Dispose();
                            GC.Collect();
                        }
                    }

                    _DictConn.Remove(lKey);      //从连接列表中清除
                }
            }

        }
        
        /// <summary>
        /// 获得数据库的连接（如果是空值的话，就创建一个新的给予返回）
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public DbConnection GetConn(DBKey aKey)
        {
            DbConnection lSqlConn;
            string lKey = aKey.ToString();     //数据库key
            lock (_SyncObj)
            {
                if (_DictConn.ContainsKey(lKey)) //有该key对应的连接的话
                {
                    // A cached connection that was closed elsewhere is reopened in place rather
                    // than replaced, so every caller with this key gets the same object.
                    if (_DictConn[lKey].State != ConnectionState.Open)
                    {
                        _DictConn[lKey].Open();
                    }

                    lSqlConn = _DictConn[lKey];
                }
                else   //没对应的连接的话，就重新初始化该数据库
                {
                    string l_FilePath = DBFileManager.GetDatabasePath(aKey);
                    // The template copy runs only when the file is missing; InitDatabase as shown
                    // returns true or throws, so a failed init surfaces as its own
                    // SQLiteException.
                    if ((!File.Exists(l_FilePath))
                        && (!DBFileManager.InitDatabase(aKey)))
                    {
                        throw new SQLiteException(SQLiteErrorCode.CantOpen,
                            @"数据库连接时，文件不存在");
                    }

                    var l_SqlConn = new SQLiteConnection(string.Format(_ConnStringFmt, l_FilePath));
                    if (l_SqlConn.State != ConnectionState.Open)
                    {
                        l_SqlConn.Open();
                    }

                    // The connection is cached only after Open succeeded, so a failing Open leaves
                    // no entry for the key.
                    lSqlConn = (_DictConn[lKey] = l_SqlConn);
                }
            }

            return lSqlConn;
        }
        /// <summary>
        /// 获得数据库的连接（如果是空值的话，就创建一个新的给予返回）
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public DbConnection GetConnOnce(DBKey aKey)
        {
            // Starting at null makes the creation branch below run every time.
            SQLiteConnection lSqlConn = null;

            //新建连接
            if (lSqlConn == null)
            {
                string l_FilePath = DBFileManager.GetDatabasePath(aKey);
                if ((!File.Exists(l_FilePath))
                    && (!DBFileManager.InitDatabase(aKey)))
                {
                    throw new SQLiteException(SQLiteErrorCode.CantOpen,
                        @"数据库连接时，文件不存在");
                }

                lSqlConn = new SQLiteConnection(string.Format(_ConnStringFmt, l_FilePath));
            }

            //检测连接是否打开
            if (lSqlConn.State != ConnectionState.Open)
            {
                lSqlConn.Open();
            }
            return lSqlConn;
        }

        /// <summary>
        /// 删除数据库
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public bool DeleteDatabase(DBKey aKey)
        {
            // A missing file counts as already deleted.
            if (!File.Exists(DBFileManager.GetDatabasePath(aKey)))
            {
                return true;
            }

            // GetConn opens, or even creates, the cached connection here only to read its
            // connection string; CloseConn then closes it.
            DataReaderManager.Clear(GetConn(aKey).ConnectionString);
            CloseConn(aKey);
            GC.Collect();
            // Collection and pending finalizers are run before deletion, so SQLite objects nobody
            // references any longer are finalized before the file is touched.
            GC.WaitForPendingFinalizers();

            string l_FilePath = DBFileManager.GetDatabasePath(aKey);
            // Allows exactly one retry: the first IOException waits 100 ms and loops, while a
            // second IOException or any other exception returns false.
            bool lTried = true;
            while (true)
            {
                try
                {
                    if (File.Exists(l_FilePath))
                    {
                        File.Delete(l_FilePath);
                        return true;
                    }

                    // A file that disappeared between the checks still counts as success.
                    return true;
                }
                catch (Exception lEx)
                {
                    if (((lEx is IOException) && lTried))
                    {
                        System.Threading.Thread.Sleep(100);
                        lTried = false;
                        continue;
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes every row from the database's user tables in one transaction on the cached
        /// connection, leaving the schema in place; it returns false if the connection is not open
        /// or any delete fails.
        /// </summary>
        public bool ClearDatabase(DBKey aKey)
        {
            DbConnection l_Conn = GetConn(aKey);
            if ((l_Conn == null) || (l_Conn.State != ConnectionState.Open))
            {
                return false;
            }

            DbTransaction l_Trans = l_Conn.BeginTransaction();
            try
            {
                // The "Tables" schema collection lists the tables visible through this connection,
                // with TABLE_TYPE and TABLE_NAME columns.
                DataTable l_TableList = l_Conn.GetSchema("Tables");
                if (l_TableList == null)
                {
                    return true;
                }

                var l_DeletedTables = new List<string>();
                foreach (DataRow l_DR in l_TableList.Rows)
                {
                    // Only rows whose TABLE_TYPE is "table" are collected here, and these are the
                    // names the delete statements below run against.
                    if (l_DR["TABLE_TYPE"].ToString().ToLower().Equals("table"))
                    {
                        l_DeletedTables.Add(l_DR["TABLE_NAME"].ToString());
                    }
                }

                // Only the first name matching either system table is removed from the list.
                int l_Index = l_DeletedTables.FindIndex(aItem => (aItem.ToLower().Equals("sqlite_sequence")
                    || aItem.ToLower().Equals("sqlite_stat1")));
                if (l_Index != -1)
                {
                    l_DeletedTables.RemoveAt(l_Index);
                }

                using (var l_Cmd = new SQLiteCommand())
                {
                    l_Cmd.Connection = (SQLiteConnection)l_Conn;
                    if (l_Conn != null && l_Conn.State == ConnectionState.Open)
                    {
                        foreach (string l_TableName in l_DeletedTables)
                        {
                            // Double quotes in the name are doubled so it stays one quoted
                            // identifier; for example, my"t becomes "my""t".
                            string l_SQL = @"delete from " + "\"" + l_TableName.Replace("\"", "\"\"") + "\"" + @"; ";
                            l_Cmd.CommandText = l_SQL;
                            l_Cmd.ExecuteNonQuery();
                        }
                    }
                }

                l_Trans.Commit();
                return true;
            }
            catch (Exception)
            {
                // Rollback undoes the deletes that ran before the failing statement.
                l_Trans.Rollback();
                return false;
            }
        }
    }
}
