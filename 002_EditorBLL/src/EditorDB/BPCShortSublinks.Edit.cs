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
                _IsEdit = PCShortSublinks(aModel, _Column, string.Empty) | _IsEdit;
            }
            return _IsEdit;
        }

        /// <summary>
        /// 把一行的所给文字列设为所给值，返回是否改变（没有此列或值相同时不改）
        /// </summary>
        private static bool PCShortSublinks(MPCShortSublinks aModel, string aColumn, string aValue)
        {
            System.Reflection.PropertyInfo _Property = string.IsNullOrEmpty(aColumn) ? null : typeof(MPCShortSublinks).GetProperty(aColumn);
            if (_Property == null || _Property.PropertyType != typeof(string) || ((string)_Property.GetValue(aModel) ?? string.Empty) == (aValue ?? string.Empty))
            {
                return false;
            }
            _Property.SetValue(aModel, aValue);
            return true;
        }

        /// <summary>
        /// 行是否属于要设为301的一类：本表没有记这一类的列，没有行属于它
        /// </summary>
        private static bool IsJyGy(MPCShortSublinks aModel)
        {
            return false;
        }

        /// <summary>
        /// 按UUID写回一行的修改列（下载的行标为修改），告知树状结构
        /// </summary>
        private static int SaveWordEdit(System.Data.Common.DbConnection aConn, MPCShortSublinks aModel, System.Collections.Generic.List<string> aColumns,
            Factory.TreeEditStatusFactory aTreeStatus)
        {
            if (aModel.Tag == Editor.Domain.CommEnum.ETagType.Default)
            {
                aModel.Tag = Editor.Domain.CommEnum.ETagType.Update;
            }
            System.Data.Common.DbCommand _UpdateCommand = dal.GetUpdateCommand(aConn, aModel.UUID, aColumns.ToArray());
            dal.SetParameter(_UpdateCommand, aModel, aColumns.ToArray());
            int _Count = dal.ExecuteNonQuery(_UpdateCommand);
            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.PCShortSublinks, aModel.GroupUUID);
            return _Count;
        }
    }
}
