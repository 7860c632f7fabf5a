using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 移动短子链：新增与删除重建（BMobileShortSublinks.EditAddRestoreDelete）所用的单元读取、新行写入与校验状态
    /// </summary>
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// 单元数据访问对象，取自 DalFactory
        /// </summary>
        private static IGroup _DalIGroup = DalFactory.EditorDB.Group;

        /// <summary>
        /// 新增到一个单元：用 aParentCommand 读出单元（无此单元时返回 null），把 aData 的一份拷贝
        /// （新UUID，标为新增，取单元的计划与单元编号，校验状态在 LocalStatus）用 aInsertCommand 写在其下
        /// </summary>
        private static T CommonAddEdit<T>(DbCommand aParentCommand, DbCommand aInsertCommand, long aParentUUID, ref MMobileShortSublinks aData, DBKey aKey, SqlColumn[] aParentColumns, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus) where T : MGroup, new()
        {
            T _Parent = null;
            using (DbDataReader _Reader = _DalIGroup.ExecuteReader(aParentCommand))
            {
                if (_Reader.Read())
                {
                    _Parent = new T();
                    BGroup.ReaderToModel(_Reader, _Parent, aParentColumns);
                }
            }
            if (_Parent == null)
            {
                return null;
            }
            MMobileShortSublinks _Row = new MMobileShortSublinks();
            ModelCopy.CopyProperties(aData, _Row);
            SetAddDefault(aKey, _Row);
            _Row.Tag = ETagType.Add;
            _Row.PlanUUID = _Parent.PlanUUID;
            _Row.PlanID = _Parent.PlanID;
            _Row.GroupUUID = aParentUUID;
            _Row.GroupID = _Parent.ID;
            UpdateBak(_Row);
            ValidateEntityProperty(aKey, _Row);
            MobileShortSublinksDal.SetParameter(aInsertCommand, _Row);
            MobileShortSublinksDal.ExecuteNonQuery(aInsertCommand);
            aGridAgent.Add(EDataType.MobileShortSublinks, aParentUUID, _Row.UUID);
            aTreeStatus.Add(EDataType.Group, aParentUUID);
            return _Parent;
        }

        /// <summary>
        /// 行的校验结果写入其 LocalStatus（无错为空）
        /// </summary>
        private static void ValidateEntityProperty(DBKey aKey, MMobileShortSublinks aRow)
        {
            List<LocalStatusModel> _Status = ToValid(aKey, aRow).ConvertAll(aResult => new LocalStatusModel { ColumnName = aResult.ColumnName, ErrorCode = aResult.ErrorCode, ErrorInfo = aResult.Message });
            aRow.LocalStatus = _Status.Count == 0 ? string.Empty : JsonHelper.SerializeObject(_Status);
        }

        /// <summary>
        /// 删除重建一行：复制为新增的行（新UUID，无ID），原行新增的删除，其余标为删除
        /// </summary>
        public static bool DeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            MMobileShortSublinks _Old = GetByIndex(aConn, aUUID);
            if (_Old == null || _Old.Tag == ETagType.Delete)
            {
                return true;
            }
            MMobileShortSublinks _New = new MMobileShortSublinks();
            ModelCopy.CopyProperties(_Old, _New);
            _New.UUID = GuidFactory.GetGuid(aKey);
            _New.ID = 0;
            _New.Tag = ETagType.Add;
            UpdateBak(_New);
            if (Insert(aConn, new List<MMobileShortSublinks> { _New }) != 1)
            {
                return false;
            }
            bool _Done = _Old.Tag == ETagType.Add
                ? MobileShortSublinksDal.ExecuteNonQuery(MobileShortSublinksDal.GetDeleteCommand(aConn, aUUID)) == 1
                : Update(aConn, aUUID, ETagType.Delete, JW_MobileShortSublinks.Tag) == 1;
            aGridAgent.Delete(EDataType.MobileShortSublinks, aUUID);
            aGridAgent.Add(EDataType.MobileShortSublinks, _Old.GroupUUID, _New.UUID);
            aTreeStatus.Add(EDataType.MobileShortSublinks, _Old.GroupUUID);
            return _Done;
        }
        /// <summary>
        /// 按UUID改一行的所给各列，返回改到的行数
        /// </summary>
        private static int UpdateModel(DbConnection aConn, MMobileShortSublinks aModel, List<string> aColumns)
        {
            DbCommand _Comm = MobileShortSublinksDal.GetUpdateCommand(aConn, aModel.UUID, aColumns.ToArray());
            MobileShortSublinksDal.SetParameter(_Comm, aModel, aColumns.ToArray());
            return MobileShortSublinksDal.ExecuteNonQuery(_Comm);
        }

        /// <summary>
        /// 清空所选的文字与地址列，返回是否有列改变（已空的列不算）
        /// </summary>
        private static bool ApplyWordDeleteEdits(MMobileShortSublinks aModel, WordDeleteEditModel aData)
        {
            bool _IsEdit = false;
            foreach (string _Column in aData.Coloums)
            {
                System.Reflection.PropertyInfo _Property = typeof(MMobileShortSublinks).GetProperty(_Column);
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
