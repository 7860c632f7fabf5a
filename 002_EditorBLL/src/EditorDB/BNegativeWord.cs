using System.Collections.Generic;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 否定词库（JW_NegativeWord）
    /// </summary>
    public static class BNegativeWord
    {
        /// <summary>
        /// 取词库中这些ID的否定词；没有词的ID不在结果中
        /// </summary>
        public static List<MNegativeWord> GetList(DBKey aKey, List<long> aIDs)
        {
            List<MNegativeWord> _List = new List<MNegativeWord>();
            foreach (long _ID in aIDs)
            {
                string _Word = NegativeWordFactory.GetNegativeWord(aKey, _ID);
                if (_Word != null)
                {
                    _List.Add(new MNegativeWord { UUID = _ID, Word = _Word });
                }
            }
            return _List;
        }
    }
}
