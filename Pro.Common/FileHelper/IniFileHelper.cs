using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pro.Common.FileHelper
{
    /// <summary>
    /// INI 文件读写（[节] 键=值）
    /// </summary>
    public class IniFileHelper
    {
        private readonly string _FilePath;

        public IniFileHelper(string aFilePath)
        {
            this._FilePath = aFilePath;
        }

        /// <summary>
        /// 读取字符串，节或键不存在时返回默认值
        /// </summary>
        public string ReadString(string aSection, string aKey, string aDefault)
        {
            List<string> _Lines = this.ReadLines();
            int _Index = this.FindKey(_Lines, aSection, aKey);
            if (_Index < 0)
            {
                return aDefault;
            }
            string _Line = _Lines[_Index];
            return _Line.Substring(_Line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 读取布尔值，无法识别时返回默认值
        /// </summary>
        public bool ReadBool(string aSection, string aKey, bool aDefault)
        {
            bool _Value;
            return bool.TryParse(this.ReadString(aSection, aKey, string.Empty), out _Value) ? _Value : aDefault;
        }

        /// <summary>
        /// 写入字符串，节或键不存在时添加
        /// </summary>
        public void WriteString(string aSection, string aKey, string aValue)
        {
            List<string> _Lines = this.ReadLines();
            string _Entry = aKey + "=" + aValue;
            int _Index = this.FindKey(_Lines, aSection, aKey);
            if (_Index >= 0)
            {
                _Lines[_Index] = _Entry;
            }
            else
            {
                int _SectionIndex = _Lines.FindIndex(l => IsSection(l, aSection));
                if (_SectionIndex < 0)
                {
                    _Lines.Add("[" + aSection + "]");
                    _Lines.Add(_Entry);
                }
                else
                {
                    int _End = _SectionIndex + 1;
                    while (_End < _Lines.Count && !_Lines[_End].TrimStart().StartsWith("["))
                    {
                        _End++;
                    }
                    _Lines.Insert(_End, _Entry);
                }
            }
            string _Dir = Path.GetDirectoryName(Path.GetFullPath(this._FilePath));
            Directory.CreateDirectory(_Dir);
            File.WriteAllLines(this._FilePath, _Lines, new UTF8Encoding(false));
        }

        private List<string> ReadLines()
        {
            return File.Exists(this._FilePath) ? new List<string>(File.ReadAllLines(this._FilePath, Encoding.UTF8)) : new List<string>();
        }

        private int FindKey(List<string> aLines, string aSection, string aKey)
        {
            bool _InSection = false;
            for (int i = 0; i < aLines.Count; i++)
            {
                string _Line = aLines[i].Trim();
                if (_Line.StartsWith("["))
                {
                    _InSection = IsSection(_Line, aSection);
                    continue;
                }
                int _Eq = _Line.IndexOf('=');
                if (_InSection && _Eq > 0 && string.Equals(_Line.Substring(0, _Eq).Trim(), aKey, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool IsSection(string aLine, string aSection)
        {
            return string.Equals(aLine.Trim(), "[" + aSection + "]", StringComparison.OrdinalIgnoreCase);
        }
    }
}
