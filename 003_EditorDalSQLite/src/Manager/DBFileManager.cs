/*
 * Maps a database key to its file path and creates that file by copying a template chosen by the
 * key's type. Both methods switch on the key's type and take their folders and template paths from
 * EditorConfig. DBConnManager calls GetDatabasePath first and calls InitDatabase only when the
 * file is missing.
 */
using System;
using System.IO;
using Editor.Domain.Common;
using Editor.Domain.Config;
using System.Data.SQLite;

namespace Editor.DalSQLite.Manager
{
    public class DBFileManager
    {
        /// <summary>
        /// 初始化数据库
        /// </summary>
        /// <param name="aKey">数据库key</param>
        /// <param name="aOverwrite">是不是覆盖（如果数据库文件存在的情况下）</param>
        public static bool InitDatabase(DBKey aKey,bool aOverwrite = false)
        {
            // Only InitDatabase checks for a null key; GetDatabasePath dereferences the key
            // directly.
            if (aKey == null)
            {
                throw new SQLiteException(SQLiteErrorCode.Error, @"数据库key为空");
            }

            // A type not listed below leaves this empty, so the existence check fails and NotFound
            // is thrown.
            string lTemplatePath = string.Empty;
            switch (aKey.GetDBType())
            {
                case Editor.Domain.CommEnum.EDBType.EditorDB:
                    lTemplatePath = EditorConfig.EditorDBTemplatePath;
                    break;
                case Editor.Domain.CommEnum.EDBType.EditorReport:
                    lTemplatePath = EditorConfig.EditorReportTemplatePath;
                    break;
                case Editor.Domain.CommEnum.EDBType.EditorUser:
                    lTemplatePath = EditorConfig.EditorUserTemplatePath;
                    break;
                case Editor.Domain.CommEnum.EDBType.EditorLog:
                    lTemplatePath = EditorConfig.EditorLogTemplatePath;
                    break;
                default:
                    break;
            }

            if (!File.Exists(lTemplatePath))
            {
                throw new SQLiteException(SQLiteErrorCode.NotFound, @"数据库初始化模版未发现!");
            }

            string l_DBPath = GetDatabasePath(aKey);
            var l_DBFileInfo = new FileInfo(l_DBPath);
            // With aOverwrite true, an existing database file is replaced by a fresh template
            // copy, because File.Copy is called with overwrite enabled.
            if (!l_DBFileInfo.Exists || aOverwrite)
            {
                try
                {
                    if (!Directory.Exists(l_DBFileInfo.DirectoryName))
                    {
                        Directory.CreateDirectory(l_DBFileInfo.DirectoryName);
                    }

                    File.Copy(lTemplatePath, l_DBPath, true);
                }
                catch (Exception)
                {
                    // Any failure in creating the folder or copying the file is reported as an
                    // IoErr SQLiteException; the original exception is not kept.
                    throw new SQLiteException(SQLiteErrorCode.IoErr, 
                        @"数据库文件初始化失败");
                }
            }

            // Returns true whenever nothing was thrown, including when the file already existed
            // and was left untouched.
            return true;
        }

        /// <summary>
        /// 获得数据库文件的路径
        /// </summary>
        /// <param name="aKey">数据库的key</param>
        /// <returns>指定的数据库文件的指定</returns>
        public static string GetDatabasePath(DBKey aKey)
        {
            string l_RelativePath = "";
            switch (aKey.GetDBType())
            {
                case Editor.Domain.CommEnum.EDBType.EditorDB:
                    return Path.Combine(EditorConfig.EditorDBDataPath, aKey.GetName() + @".db");
                case Editor.Domain.CommEnum.EDBType.EditorReport:
                    return Path.Combine(EditorConfig.EditorReportDataPath, aKey.GetName() + @".db");
                case Editor.Domain.CommEnum.EDBType.EditorUser:
                    // EditorUser files are named after the type, not the key name, so every
                    // EditorUser key maps to the same EditorUser.db.
                    return Path.Combine(EditorConfig.EditorUserDataPath, aKey.GetDBType() + @".db");
                case Editor.Domain.CommEnum.EDBType.EditorLog:
                    return Path.Combine(EditorConfig.EditorLogDataPath, aKey.GetName() + @".db");
                default:
                    break;
            }

            // A type not listed above yields an empty string.
            return l_RelativePath;
        }
    }
}
