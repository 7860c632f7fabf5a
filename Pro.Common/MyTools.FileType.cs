using System.IO;
using System.Text;

namespace Pro.Common
{
    public static partial class MyTools
    {
        /// <summary>
        /// 判断文本文件的编码：带 BOM 的按 BOM，否则合法的 UTF-8 为 UTF-8，其余为系统默认编码
        /// </summary>
        public static Encoding GetFileType(string aFilePath)
        {
            byte[] _Bytes = File.ReadAllBytes(aFilePath);
            if (_Bytes.Length >= 3 && _Bytes[0] == 0xEF && _Bytes[1] == 0xBB && _Bytes[2] == 0xBF)
                return Encoding.UTF8;
            if (_Bytes.Length >= 2 && _Bytes[0] == 0xFF && _Bytes[1] == 0xFE)
                return Encoding.Unicode;
            if (_Bytes.Length >= 2 && _Bytes[0] == 0xFE && _Bytes[1] == 0xFF)
                return Encoding.BigEndianUnicode;
            try
            {
                new UTF8Encoding(false, true).GetString(_Bytes);
                return Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default;
            }
        }
    }
}
