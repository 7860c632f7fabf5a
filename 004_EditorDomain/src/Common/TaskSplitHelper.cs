using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 把一个集合按数量切分为多个任务
    /// </summary>
    public static class TaskSplitHelper<T>
    {
        /// <summary>
        /// 每份最多 aPer 项，按原顺序
        /// </summary>
        public static List<List<T>> SplitCollectionsByPer(List<T> aList, int aPer)
        {
            List<List<T>> _Result = new List<List<T>>();
            for (int _Index = 0; _Index < aList.Count; _Index += aPer)
            {
                _Result.Add(aList.GetRange(_Index, System.Math.Min(aPer, aList.Count - _Index)));
            }
            return _Result;
        }

        /// <summary>
        /// 轮流分到至多 aGroupCount 份（项数少于份数时每份一项）
        /// </summary>
        public static List<List<T>> SplitCollectionsByGroup(List<T> aList, int aGroupCount)
        {
            List<List<T>> _Result = new List<List<T>>();
            for (int _Index = 0; _Index < aList.Count; _Index++)
            {
                if (_Index < aGroupCount)
                {
                    _Result.Add(new List<T>());
                }
                _Result[_Index % aGroupCount].Add(aList[_Index]);
            }
            return _Result;
        }
    }
}
