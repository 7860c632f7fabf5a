using System;
using System.Collections.Generic;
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
        /// 待存入词库的新否定词：每个账户（DBKey）一份，词为Key，分配的ID为Value
        /// </summary>
        private static Dictionary<string, Dictionary<string, long>> _NewWords = new Dictionary<string, Dictionary<string, long>>();

        /// <summary>
        /// 取否定词在账户词库中的ID；词库中没有时分配新ID（词库最大ID之后），由 SaveNewWord 存入
        /// </summary>
        public static long GetNegativeUUID(DBKey aKey, string aWord)
        {
            lock (_NewWords)
            {
                DBHelper _Helper = new DBHelper(aKey);
                object _ID = _Helper.ExecuteScalar("SELECT ID FROM JW_NegativeWord WHERE Word = @Word", "@Word", aWord);
                if (_ID != null && _ID != DBNull.Value)
                {
                    return Convert.ToInt64(_ID);
                }
                if (!_NewWords.TryGetValue(aKey.ToString(), out Dictionary<string, long> _Words))
                {
                    _Words = new Dictionary<string, long>();
                    _NewWords[aKey.ToString()] = _Words;
                }
                if (!_Words.TryGetValue(aWord, out long _NewID))
                {
                    long _MaxID = Convert.ToInt64(_Helper.ExecuteScalar("SELECT IFNULL(MAX(ID), 0) FROM JW_NegativeWord WHERE ID > @ID", "@ID", 0));
                    foreach (long _Item in _Words.Values)
                    {
                        _MaxID = Math.Max(_MaxID, _Item);
                    }
                    _NewID = _MaxID + 1;
                    _Words[aWord] = _NewID;
                }
                return _NewID;
            }
        }

        /// <summary>
        /// 把 GetNegativeUUID 分配的新否定词存入词库（与编辑同一事务）
        /// </summary>
        public static void SaveNewWord(DBKey aKey, System.Data.Common.DbConnection aConn)
        {
            lock (_NewWords)
            {
                if (!_NewWords.TryGetValue(aKey.ToString(), out Dictionary<string, long> _Words))
                {
                    return;
                }
                foreach (KeyValuePair<string, long> _Item in _Words)
                {
                    using (System.Data.Common.DbCommand _Comm = aConn.CreateCommand())
                    {
                        _Comm.CommandText = "INSERT OR IGNORE INTO JW_NegativeWord (ID, Word) VALUES (@ID, @Word)";
                        System.Data.Common.DbParameter _ID = _Comm.CreateParameter();
                        _ID.ParameterName = "@ID";
                        _ID.Value = _Item.Value;
                        _Comm.Parameters.Add(_ID);
                        System.Data.Common.DbParameter _Word = _Comm.CreateParameter();
                        _Word.ParameterName = "@Word";
                        _Word.Value = _Item.Key;
                        _Comm.Parameters.Add(_Word);
                        _Comm.ExecuteNonQuery();
                    }
                }
                _NewWords.Remove(aKey.ToString());
            }
        }
    }
}
