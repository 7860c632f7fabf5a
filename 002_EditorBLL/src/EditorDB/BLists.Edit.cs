using System;
using System.Collections.Concurrent;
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
    /// 列表表：本地编辑（BLists、BLists.DeleteReAddPaste、BLists.Pause、BLists.DefaultEditWorker、BLists.Optimize、BLists.DeleteCopyEditWorkers）所用的读写
    /// </summary>
    public partial class BLists
    {
        // 接口对象
        private static ILists listDataAccess = Factory.DalFactory.EditorDB.Lists;

        /// <summary>
        /// 插入，返回插入行数（-1 为失败）
        /// </summary>
        public static int Insert(DbConnection aConn, List<MLists> aList)
        {
            return ExtendAdRows.Insert(listDataAccess, aConn, aList);
        }

        /// <summary>
        /// 按UUID取一行（不给列时取全部列）；没有时为 null
        /// </summary>
        public static MLists GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            return ExtendAdRows.GetList<MLists>(listDataAccess, aConn, new List<SqlWhere> { listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.UUID, aUUID) }, aColumns).FirstOrDefault();
        }

        /// <summary>
        /// 读取器的当前行写入实体（读取器中的各列）
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, MLists aTargetModel, params SqlColumn[] aColumns)
        {
            ExtendAdRows.ReaderToModel(aReader, aTargetModel);
        }

        /// <summary>
        /// 按UUID（或UUID列表）的默认标签命令：标为修改而各列都与备份相同的行恢复为无修改；UUID 参数 @UUID
        /// </summary>
        private static DbCommand DefaultTagCommand(DbConnection aConn, List<long> aIndexs = null)
        {
            IEnumerable<string> _Columns = typeof(JW_Lists).GetFields().Select(aField => (string)aField.GetValue(null));
            return aIndexs == null ? ExtendAdRows.DefaultTagCommand(listDataAccess, aConn, JW_Lists.TableName, _Columns)
                : ExtendAdRows.DefaultTagCommand(listDataAccess, aConn, JW_Lists.TableName, _Columns, aIndexs);
        }

        /// <summary>
        /// 按UUID的还原命令（标签与各列取其备份）；UUID 参数 @UUID
        /// </summary>
        private static DbCommand RestoreCommand(DbConnection aConn)
        {
            return ExtendAdRows.RestoreCommand(listDataAccess, aConn, JW_Lists.TableName, typeof(JW_Lists).GetFields().Select(aField => (string)aField.GetValue(null)));
        }

        /// <summary>
        /// 计划内最大的ID（参数 @PlanUUID）
        /// </summary>
        private static DbCommand NewIDCommand(DbConnection aConn)
        {
            return listDataAccess.GetCustomCommand(aConn, "SELECT MAX(\"ID\") FROM \"" + JW_Lists.TableName + "\" WHERE \"PlanUUID\" = @PlanUUID", null);
        }

        /// <summary>
        /// 各单元内重复的列表（同一重复值、未删除）标为重复，其余清除
        /// </summary>
        public static void RepeatValid(DbConnection aConn, List<long> aGroupUUIDs)
        {
            ExtendAdRows.RepeatValid(listDataAccess, aConn, JW_Lists.TableName, aGroupUUIDs);
        }

        /// <summary>
        /// 校验一行（ListsValidate）；有错时为一项，列名为列表表（整条一并校验）
        /// </summary>
        public static List<ValidResult> ToValid(DBKey aKey, MLists aItem)
        {
            return aItem == null ? new List<ValidResult>() : ExtendAdRows.ToValid(aItem.Tag, aItem.UUID, JW_Lists.TableName, () => ListsValidate.Validate(aKey, aItem));
        }

        /// <summary>
        /// 网址编辑（IsSkipNull 时空网址不改）；有列改了时为真
        /// </summary>
        private static bool URLEditFun(MLists aSource, URLEditModel aData)
        {
            return ExtendAdRows.URLEdit(aSource, aData);
        }

        /// <summary>
        /// 本地状态中列表校验的错误项（ToValid 所记的列）
        /// </summary>
        private sealed class ColumnMatchCache
        {
            public static readonly ColumnMatchCache Instance = new ColumnMatchCache();

            internal bool IsColumnMatch7(LocalStatusModel e) { return e.ColumnName == JW_Lists.TableName; }
            internal bool IsColumnMatch8(LocalStatusModel e) { return e.ColumnName == JW_Lists.TableName; }
        }

        /// <summary>
        /// 默认表头编辑一批的共用状态（BLists.DefaultEditWorker）
        /// </summary>
        private sealed class DefaultEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public string aColumn;
            public string aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class DefaultEditState
        {
            public bool _TaskResult = true;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DefaultEditContext Owner;
        }

        /// <summary>
        /// 删除一批的共用状态（BLists.DeleteCopyEditWorkers）
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class DeleteState
        {
            public bool _TaskResult = true;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteContext Owner;
        }
    }
}
