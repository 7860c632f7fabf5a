using System;
using System.Collections.Generic;
using System.Linq;
using Editor.Domain.Config;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 按文字给出的UUID列表（"[1,2]" 或 "1,2"）分批执行：UUID 由小到大，每 EditorConfig.TaskCount 个一批
    /// </summary>
    public static class SelectFactory
    {
        /// <summary>
        /// 逐批执行（取消后不再开始下一批）
        /// </summary>
        public static void UpdateTaskForIEnumerableString(string aIndexs, TaskCommand aComm, Action<List<long>> aTask)
        {
            foreach (List<long> _Task in Split(aIndexs))
            {
                if (aComm.IsCancel)
                {
                    return;
                }
                aTask(_Task);
            }
        }

        /// <summary>
        /// 一批的进度：当前 0，总数为该批的个数
        /// </summary>
        public static void GetCountAndTotalCount(List<long> aTask, out int aCurrentCount, out int aTotalCount)
        {
            aCurrentCount = 0;
            aTotalCount = aTask.Count;
        }

        /// <summary>
        /// 对以 aLastIndex 结尾的那一批执行查询
        /// </summary>
        public static void SelectTaskForIEnumerableString(string aIndexs, Action<List<long>> aSelect, long aLastIndex)
        {
            List<long> _Task = Split(aIndexs).FirstOrDefault(aList => aList[aList.Count - 1] == aLastIndex);
            if (_Task != null)
            {
                aSelect(_Task);
            }
        }

        private static List<List<long>> Split(string aIndexs)
        {
            List<long> _Indexs = new List<long>();
            foreach (string _Text in (aIndexs ?? "").Split(new[] { ',', '[', ']', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long _Index;
                if (long.TryParse(_Text, out _Index))
                {
                    _Indexs.Add(_Index);
                }
            }
            return TaskSplitHelper<long>.SplitCollectionsByPer(_Indexs.Distinct().OrderBy(aIndex => aIndex).ToList(), Math.Max(1, EditorConfig.TaskCount));
        }
    }
}
