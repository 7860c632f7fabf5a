using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 清空所选的文字与地址列，返回是否有列改变（已空的列不算）
        /// </summary>
        private static bool DeleteWordFromColumns(MPCShortSublinks aModel, WordDeleteEditModel aData)
        {
            bool _IsEdit = false;
            foreach (string _Column in aData.Coloums)
            {
                System.Reflection.PropertyInfo _Property = typeof(MPCShortSublinks).GetProperty(_Column);
                if (_Property != null && _Property.PropertyType == typeof(string) && !string.IsNullOrEmpty((string)_Property.GetValue(aModel)))
                {
                    _Property.SetValue(aModel, string.Empty);
                    _IsEdit = true;
                }
            }
            return _IsEdit;
        }
    }
}
