using System.Collections.Concurrent;

namespace Editor.Domain.Common.StringCache
{
    /// <summary>
    /// 字符串引用池：相同内容的字符串共用一个引用
    /// </summary>
    public class StringReference
    {
        private readonly ConcurrentDictionary<string, string> mPool = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 取与 aValue 内容相同的共用字符串（null 原样返回）
        /// </summary>
        public string GetReference(string aValue)
        {
            if (aValue == null)
            {
                return null;
            }
            return mPool.GetOrAdd(aValue, aValue);
        }
    }
}
