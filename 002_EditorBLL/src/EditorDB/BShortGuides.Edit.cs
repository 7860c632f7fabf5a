using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Error;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 短攻略表：本地编辑（BShortGuides.EditAddRestoreDelete、BShortGuides.DeleteReAddPaste、BShortGuides.DefaultEditWorker、BShortGuides.AddRestoreDeleteWorkers、BShortGuides.ReAddPasteEditWorkers）所用的读取
    /// </summary>
    public partial class BShortGuides
    {
        // 接口对象
        private static IShortGuides guideDal = Factory.DalFactory.EditorDB.ShortGuides;

        /// <summary>
        /// 按UUID取一行（不给列时取全部列）；没有时为 null
        /// </summary>
        public static MShortGuides GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            return ExtendAdRows.GetList<MShortGuides>(guideDal, aConn, new List<SqlWhere> { guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.UUID, aUUID) }, aColumns).FirstOrDefault();
        }
    

        /// <summary>
        /// 读取器的当前行写入实体（读取器中的各列）
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, MShortGuides aTargetModel, params SqlColumn[] aColumns)
        {
            ExtendAdRows.ReaderToModel(aReader, aTargetModel);
        }

        /// <summary>
        /// 各单元内重复的短攻略（同一重复值、未删除）标为重复，其余清除
        /// </summary>
        public static void RepeatValid(DbConnection aConn, List<long> aGroupUUIDs)
        {
            ExtendAdRows.RepeatValid(guideDal, aConn, JW_ShortGuides.TableName, aGroupUUIDs);
        }

        /// <summary>
        /// 校验一行（ShortGuidesValidate）；有错时为一项，列名为短攻略表（整条一并校验）
        /// </summary>
        public static List<ValidResult> ToValid(DBKey aKey, MShortGuides aItem)
        {
            return aItem == null ? new List<ValidResult>() : ExtendAdRows.ToValid(aItem.Tag, aItem.UUID, JW_ShortGuides.TableName, () => ShortGuidesValidate.Validate(aKey, aItem));
        }

        /// <summary>
        /// 网址编辑（IsSkipNull 时空网址不改）；有列改了时为真
        /// </summary>
        private static bool URLEditFun(MShortGuides aSource, URLEditModel aData)
        {
            return ExtendAdRows.URLEdit(aSource, aData);
        }

        /// <summary>
        /// 按UUID的默认标签命令（标为修改而各列都与备份相同的行恢复为无修改）；UUID 参数 @UUID
        /// </summary>
        private static DbCommand DefaultTagCommand(DbConnection aConn)
        {
            return ExtendAdRows.DefaultTagCommand(guideDal, aConn, JW_ShortGuides.TableName, Columns);
        }

        /// <summary>
        /// 按UUID的还原命令（标签与各列取其备份）；UUID 参数 @UUID
        /// </summary>
        private static DbCommand RestoreCommand(DbConnection aConn)
        {
            return ExtendAdRows.RestoreCommand(guideDal, aConn, JW_ShortGuides.TableName, Columns);
        }

        /// <summary>
        /// 还原或删除一行时的处理：本地新增的行（标为新增）真删，其余行用还原命令（UUID 参数 @UUID）
        /// </summary>
        private static void SqlDeleteRestore(DBHelper aDBHelper, out DbCommand aUpdateComm, out bool aDelete, MShortGuides aNode)
        {
            aUpdateComm = RestoreCommand(aDBHelper.Conn);
            aDelete = aNode.Tag == ETagType.Add;
        }

        /// <summary>
        /// 短攻略表的各列
        /// </summary>
        private static IEnumerable<string> Columns
        {
            get { return typeof(JW_ShortGuides).GetFields().Select(aField => (string)aField.GetValue(null)); }
        }

        /// <summary>
        /// 默认表头编辑：选中各行的一列（标题、文字、链接，有备份列、上传所发的列）改为 aData，逐批由 BShortGuides.DefaultEditWorker 的
        /// EditDefaultTaskState 校验、标为修改；有一批失败或取消时全部回滚
        /// </summary>
        public static bool EditColumn(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                EditDefaultTaskState _State = new EditDefaultTaskState()
                {
                    _UpdateColumns = new List<string>() { aColumn, JW_ShortGuides.LocalStatus, JW_ShortGuides.Tag, JW_ShortGuides.LastUpdateTime },
                    _UpdateTime = DateTime.Now,
                    _TaskTotalCount = aSelectedUuid.Count,
                    Context = new EditDefaultContext() { aComm = aComm, _DBHelper = _DBHelper, aKey = aKey, aColumn = aColumn, aData = aData, _TreeStatus = _TreeStatus }
                };
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Editor.Domain.Config.EditorConfig.TaskCount), _State.RunUpdate);
                if (aComm.IsCancel || !_State._TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 默认表头编辑一批的共用状态（BShortGuides.DefaultEditWorker）
        /// </summary>
        private sealed class EditDefaultContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public string aColumn;
            public string aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class EditDefaultTaskState
        {
            public bool _TaskResult = true;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public EditDefaultContext Context;
        }
    }

    /// <summary>
    /// 短导航的标签分组（BShortGuides.EditAddRestoreDelete 升阶）
    /// </summary>
    internal static class TagMap
    {
        /// <summary>
        /// 标签 4 至 6
        /// </summary>
        internal static readonly HashSet<int> TagT4_T6 = new HashSet<int> { 4, 5, 6 };
    }
}
