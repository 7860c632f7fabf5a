using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pro.Common.Tools
{
    /// <summary>
    /// 汉字转拼音：读音取自内嵌的拼音表 PinYin.txt；表中没有的字符（字母、数字、符号）原样保留
    /// </summary>
    public static class PinYinConverter
    {
        private static Dictionary<char, string> _PinYins;

        private static Dictionary<char, string> PinYins
        {
            get
            {
                if (_PinYins == null)
                {
                    Dictionary<char, string> _table = new Dictionary<char, string>();
                    using (Stream _stream = typeof(PinYinConverter).Assembly.GetManifestResourceStream("Pro.Common.Tools.PinYin.txt"))
                    using (StreamReader _reader = new StreamReader(_stream, Encoding.UTF8))
                    {
                        string _line;
                        while ((_line = _reader.ReadLine()) != null)
                        {
                            int _space = _line.IndexOf(' ');
                            if (_line.StartsWith("#") || _space < 0)
                            {
                                continue;
                            }
                            string _spell = _line.Substring(0, _space);
                            for (int i = _space + 1; i < _line.Length; i++)
                            {
                                _table[_line[i]] = _spell;
                            }
                        }
                    }
                    _PinYins = _table;
                }
                return _PinYins;
            }
        }

        /// <summary>
        /// 全拼，例如 "中国abc" 为 "zhongguoabc"
        /// </summary>
        public static string Get(string aText)
        {
            return Convert(aText, false);
        }

        /// <summary>
        /// 首字母，例如 "中国abc" 为 "zgabc"
        /// </summary>
        public static string GetFirst(string aText)
        {
            return Convert(aText, true);
        }

        private static string Convert(string aText, bool aFirstOnly)
        {
            if (string.IsNullOrEmpty(aText))
            {
                return aText;
            }
            StringBuilder _result = new StringBuilder();
            foreach (char _char in aText)
            {
                string _spell;
                if (PinYins.TryGetValue(_char, out _spell))
                {
                    _result.Append(aFirstOnly ? _spell.Substring(0, 1) : _spell);
                }
                else
                {
                    _result.Append(_char);
                }
            }
            return _result.ToString();
        }
    }
}
