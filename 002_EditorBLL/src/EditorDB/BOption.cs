using System.Collections.Concurrent;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 编辑选项：记下描述由默认值改为用户值的本地子链
    /// </summary>
    public static class BOption
    {
        private static readonly ConcurrentDictionary<long, byte> mSubLocalIds = new ConcurrentDictionary<long, byte>();

        /// <summary>
        /// 记下一个本地子链的 UUID
        /// </summary>
        public static void SetSubLocalId(long aUUID)
        {
            mSubLocalIds.TryAdd(aUUID, 0);
        }
    }
}
