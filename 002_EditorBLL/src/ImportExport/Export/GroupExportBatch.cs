/*
 * Builds tab-separated text for batch editing, with one line for each selected group and no header
 * line. ExportToBatch splits the selected UUIDs into chunks of EditorConfig.TaskCount and queries
 * each chunk on the connection opened in the constructor. It maps each returned row to an MGroup
 * and turns that model into column texts through ModelToStringListExport, reporting progress on
 * the shared TaskCommand. The Contain select type adds a leading parent-name column and switches
 * to the union query that supplies it.
 */
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Common.Tools;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Export;
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出 组（批量编辑数据源）
    /// </summary>
    public class GroupExportBatch
    {
        private TaskCommand _TaskCommand = null;
        private DBKey _Key = null;
        private List<long> _SelectedUuidList = null;
        private EBatchEditSelectType _BatchEditSelectType;
        private ExportHelper _ExportHelper = null;
        private StringReference _StringReference = null;
        /// <summary>
        /// Obtained once for the key in the constructor and reused by the command of every chunk.
        /// </summary>
        private DbConnection _DbConnection;

        /// <summary>
        /// 导出 组（批量编辑数据源）（支持多线程）
        /// </summary>
        /// <param name="aComm">任务取消对象</param>
        /// <param name="aKey">测试编码</param>
        /// <param name="aSelectedUuid">当前选中的按钮信息</param>
        public GroupExportBatch(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EBatchEditSelectType aBatchEditSelectType)
        {
            _ExportHelper = new ExportHelper();
            _Key = aKey;
            _BatchEditSelectType = aBatchEditSelectType;
            _TaskCommand = aComm;
            _SelectedUuidList = aSelectedUuid;
            _DbConnection = DalFactory.DBManager.DBConn.GetConn(aKey);
            _StringReference = new StringReference();
        }

        /// <summary>
        /// 导出报告
        /// </summary>
        /// <returns>操作是否导出成功</returns>
        public bool ExportToBatch(out string oBatchText)
        {
            // Starts empty, so a cancel or failure before any chunk completes hands back an empty
            // string.
            oBatchText = "";
            try
            {
                // 进度条
                if (_TaskCommand.IsCancel) return false;

                // Progress is measured against the number of selected UUIDs, not rows returned, so
                // UUIDs that match no row leave the count short of the total.
                int _TaskTotalCount = _SelectedUuidList.Count;
                int _TaskCurrentCount = 0;                  // 当前进行数量           

                StringBuilder _ExportSB = new StringBuilder();
                List<string> GroupColumn = new List<string>();

                //PName只有移动编组才有
                if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                    GroupColumn.Add("");

                GroupColumn.AddRange(ExportColumnConfig.Group_Batch);

                if (_TaskCommand.IsCancel) return false;


                // 查询列
                List<SqlColumn> _GroupSelectColumn = new List<SqlColumn>();
                // Name, PlanUUID and Pause are selected in every case, ahead of the configured
                // columns.
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = "Name", TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.Pause, TableName = JW_Group.TableName });
                foreach (string iName in GroupColumn)
                {
                    if (iName != "")
                        _GroupSelectColumn.Add(new SqlColumn() { ColumnName = iName, TableName = JW_Group.TableName });
                }

                //分段查询数据
                foreach (List<long> _IDList in TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedUuidList, EditorConfig.TaskCount))
                {
                    try
                    {
                        // ID查询条件
                        List<SqlWhere> Piwh = new List<SqlWhere>();
                        SqlWhere wh0 = DalFactory.EditorDB.Group.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.UUID, _IDList);
                        Piwh.Add(wh0);

                        DbCommand Pcmd = null;
                        // 查询不带报告数据方法
                        if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                            //需要PName(父组名称)
                            Pcmd = DalFactory.EditorDB.Group.GetSelectUnionCommand(_DbConnection, Piwh, null, null, _GroupSelectColumn.ToArray());
                        else
                            //不需要PName(父组名称)
                            Pcmd = DalFactory.EditorDB.Group.GetSelectCommand(_DbConnection, Piwh, null, null, _GroupSelectColumn.ToArray());

                        // 循环查询
                        BGroup.GetDataReader(Pcmd, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // 取消进程
                                if (_TaskCommand.IsCancel) return;

                                MGroup rModel = new MGroup();
                                BGroup.ReaderToModel(_Reader, rModel, _GroupSelectColumn.ToArray());

                                if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                                    rModel.PName = _Reader[DBName.FN_PName].ToString();


                                List<string> tmp = ModelToStringListExport(rModel, GroupColumn);

                                // Fields are joined by tabs with none after the last, and
                                // AppendLine ends every row, so the text ends with a line break.
                                for (int i = 0; i < tmp.Count; i++)
                                {
                                    _ExportSB.Append(tmp[i]);
                                    if (i != tmp.Count - 1)
                                        _ExportSB.Append("\t");
                                }
                                _ExportSB.AppendLine();

                                MyTools.CountIncrement(ref _TaskCurrentCount); _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });

                        // Reassigned after each chunk with the whole builder, so if a later chunk
                        // fails the text still holds the rows of earlier chunks.
                        oBatchText = _ExportSB.ToString();
                    }
                    catch (Exception ex)
                    {
                        // A failed chunk is logged and the loop moves on, and the method still
                        // returns true.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures outside the chunk loop are logged and reported as false.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 转换成文本列表
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aColumnGroup"></param>
        /// <returns></returns>
        private List<string> ModelToStringListExport(MGroup aModel, List<string> aColumnGroup)
        {
            try
            {
                // 空检测
                if (aModel == null) return null;
                List<string> rst = new List<string>();

                // 组内容
                foreach (string iName in aColumnGroup)
                    rst.Add(_StringReference.GetReference(_ExportHelper.Group_GetText(_Key, aModel, iName)));

                return rst;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
