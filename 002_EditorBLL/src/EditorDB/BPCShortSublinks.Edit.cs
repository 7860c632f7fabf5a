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

        /// <summary>
        /// 写回一行的修改列（下载的行标为修改），告知树状结构；aParentDic 不为空时记下其分组以查重复
        /// </summary>
        private static int SaveWordEdit(System.Data.Common.DbConnection aConn, MPCShortSublinks aModel, System.Collections.Generic.List<string> aColumns,
            Factory.TreeEditStatusFactory aTreeStatus, System.Collections.Concurrent.ConcurrentDictionary<long, long> aParentDic)
        {
            if (aModel.Tag == Editor.Domain.CommEnum.ETagType.Default)
            {
                aModel.Tag = Editor.Domain.CommEnum.ETagType.Update;
            }
            System.Data.Common.DbCommand _UpdateCommand = dal.GetUpdateCommand(aConn, aModel.UUID, aColumns.ToArray());
            dal.SetParameter(_UpdateCommand, aModel, aColumns.ToArray());
            int _Count = dal.ExecuteNonQuery(_UpdateCommand);
            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.PCShortSublinks, aModel.GroupUUID);
            if (aParentDic != null && aModel.GroupUUID != 0)
            {
                aParentDic.TryAdd(aModel.GroupUUID, 0);
            }
            return _Count;
        }
    }
}
