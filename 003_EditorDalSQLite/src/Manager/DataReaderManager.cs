using System.Collections.Generic;
using System.Data.Common;

namespace Editor.DalSQLite.Manager
{
    /// <summary>
    /// 记下每个连接串上打开的读取器，删库前关掉它们（打开的读取器会占住文件）
    /// </summary>
    public static class DataReaderManager
    {
        private static readonly object _SyncObj = new object();

        private static readonly Dictionary<string, List<DbDataReader>> _DictReaders = new Dictionary<string, List<DbDataReader>>();

        public static void Add(string aConnString, DbDataReader aReader)
        {
            lock (_SyncObj)
            {
                if (!_DictReaders.TryGetValue(aConnString, out List<DbDataReader> _Readers))
                {
                    _Readers = _DictReaders[aConnString] = new List<DbDataReader>();
                }
                _Readers.RemoveAll(aItem => aItem.IsClosed);
                _Readers.Add(aReader);
            }
        }

        /// <summary>
        /// 关闭该连接串上仍打开的读取器
        /// </summary>
        public static void Clear(string aConnString)
        {
            lock (_SyncObj)
            {
                if (_DictReaders.TryGetValue(aConnString, out List<DbDataReader> _Readers))
                {
                    foreach (DbDataReader _Reader in _Readers)
                    {
                        if (!_Reader.IsClosed)
                        {
                            _Reader.Close();
                        }
                    }
                    _DictReaders.Remove(aConnString);
                }
            }
        }
    }
}
