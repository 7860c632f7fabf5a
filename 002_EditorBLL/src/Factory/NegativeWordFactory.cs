using System;
using System.Data.Common;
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
        /// 保存编辑中新建的否词。否词按ID直接读写账户的否词库 JW_NegativeWord，本类不缓存未保存的词，提交前无词待存
        /// </summary>
        public static void SaveNewWord(DBKey aKey, DbConnection aConn)
        {
        }
    }
}
