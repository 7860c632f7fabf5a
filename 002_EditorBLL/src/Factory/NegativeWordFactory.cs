using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 否定词库：计划、组的否定词列保存词库中的ID，上传时按ID取词
    /// </summary>
    public static class NegativeWordFactory
    {
        /// <summary>
        /// 取账户词库中ID对应的否定词。账户数据库中没有否定词库（模板不含此表），
        /// 所以任何ID都没有对应的词，答 null；调用方丢弃没有词的ID。
        /// </summary>
        public static string GetNegativeWord(DBKey aKey, long aID)
        {
            return null;
        }
    }
}
