using System.IO;
using System.Linq;
using System.Text;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 文件帮助类
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 文本文件的行数
        /// </summary>
        public static int GetMaxCount(string aFilePath, Encoding aEncoding)
        {
            return File.ReadLines(aFilePath, aEncoding).Count();
        }
    }
}
