using System.IO;
using System.Text;

namespace Editor.BLL.ImportExport
{
    /// <summary>
    /// 导入文件的辅助
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 文件的数据行数（不计表头行）：导入进度的总数
        /// </summary>
        public static int GetMaxCount(string aPath, Encoding aEncoding)
        {
            int _Count = 0;
            using (StreamReader _Reader = new StreamReader(aPath, aEncoding))
            {
                while (_Reader.ReadLine() != null)
                {
                    _Count++;
                }
            }
            return _Count > 0 ? _Count - 1 : 0;
        }
    }
}
