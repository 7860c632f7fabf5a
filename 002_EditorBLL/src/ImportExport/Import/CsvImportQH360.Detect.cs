using System.Collections.Generic;
using System.IO;
using CsvHelper;
using Editor.Domain.CommEnum;

namespace Editor.BLL.ImportExport.Import
{
    public partial class CsvImportQH360
    {
        /// <summary>
        /// 已读过的行（整行文字），用于过滤重复的行
        /// </summary>
        private HashSet<string> readRows = new HashSet<string>();

        /// <summary>
        /// 子对象在前：一行有哪种对象的列有值，就是哪种对象的行；都没有时看推广组、再看计划
        /// </summary>
        private static readonly EDataType[] rowTypeOrder = new EDataType[]
        {
            EDataType.Keyword, EDataType.Idea, EDataType.Phone, EDataType.Sublink, EDataType.Windows, EDataType.Guides,
            EDataType.Links, EDataType.Lists, EDataType.PCShortSublinks, EDataType.MobileShortSublinks, EDataType.ShortGuides,
            EDataType.Group, EDataType.Plan
        };

        /// <summary>
        /// 表头的分隔符：文件第一行含 "|||" 时按它分列，否则含制表符时按制表符，其余按逗号（导出的 CSV）
        /// </summary>
        private void DetectHeaderType()
        {
            string _First;
            using (StreamReader _Reader = new StreamReader(importSelectResult.CsvPath, fileEncoding))
            {
                _First = _Reader.ReadLine() ?? "";
            }
            if (!_First.Contains(delimiter))
            {
                delimiter = _First.Contains("\t") ? "\t" : ",";
            }
        }

        /// <summary>
        /// 当前行的数据类型：与已读的行完全相同时为重复；否则为有值的列所属的对象（推广组行只有计划名与推广组的列）
        /// </summary>
        private EDataType DetectDataType(CsvReader aCsv)
        {
            string[] _Record = aCsv.Context.Record;
            if (_Record != null && !readRows.Add(string.Join("\u0001", _Record)))
            {
                return EDataType.Repeat;
            }
            foreach (EDataType _Type in rowTypeOrder)
            {
                if (!headerCache.ContainsKey(_Type)) continue;
                foreach (var _Header in headerCache[_Type].Values)
                {
                    // 子对象的行也带计划名、推广组名，这两列不决定类型
                    if (_Type != EDataType.Plan && _Type != EDataType.Group && _Header.Column == "PLANNAME") continue;
                    if (!string.IsNullOrEmpty(aCsv.GetField<string>(_Header.Index)))
                    {
                        return _Type;
                    }
                }
            }
            return EDataType.NONE;
        }
    }
}
