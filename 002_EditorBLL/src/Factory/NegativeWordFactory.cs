using System;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 否定词库：计划、组的否定词列保存词库（JW_NegativeWord）中的ID，上传时按ID取词
    /// </summary>
    public static class NegativeWordFactory
    {
        /// <summary>
        /// 取账户词库中ID对应的否定词；没有时答 null，调用方丢弃没有词的ID
        /// </summary>
        public static string GetNegativeWord(DBKey aKey, long aID)
        {
            try
            {
                return new DBHelper(aKey).ExecuteScalar("SELECT Word FROM JW_NegativeWord WHERE ID = @ID", "@ID", aID) as string;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 保存编辑中新加入词库的否定词（与编辑同一事务）。本代码库的编辑只取词库中已有的ID，
        /// 内存中没有待存的新词，故无可写
        /// </summary>
        public static void SaveNewWord(DBKey aKey, System.Data.Common.DbConnection aConn)
        {
        }
    }
}
