/*
 * Copies the selected groups to the clipboard as tab-separated text, starting with a header line.
 * ExportToClipboard writes the header from ExportColumnSource titles: an optional ID, the plan
 * name and basic group columns, and, when the report filter shows reports, a date-range column
 * followed by report columns. It then queries the selected UUIDs in chunks of
 * EditorConfig.TaskCount, using either the report query built from the filter's dates and device
 * type or the union query. Each row becomes an MGroup carrying PName and, optionally, report
 * figures. ModelToStringListExport turns that model into fields in the same order as the header.
 * After each chunk the accumulated text is placed on the clipboard through the application
 * dispatcher.
 */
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
using System.Windows.Threading;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出 组到剪切板
    /// </summary>
    public class GroupExportClipboard
    {
        private TaskCommand _TaskCommand = null;
        private DBKey _Key = null;
        private List<long> _SelectedUuidList = null;
        private ExportHelper _ExportHelper = null;
        private StringReference _StringReference = null;
        /// <summary>
        /// NeedID and ReportFilter on this model decide the header, the query and the row shape, so
        /// header and rows stay aligned only while these values are unchanged during an export.
        /// </summary>
        private ExportSelectModel _ExportSelectModel = null;
        private DbConnection _DbConnection;
        /// <summary>
        /// 导出 组到剪切板（支持多线程）
        /// </summary>
        /// <param name="aComm">任务取消对象</param>
        /// <param name="aKey">测试编码</param>
        /// <param name="aSelectedUuid">当前选中的按钮信息</param>
        public GroupExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _ExportHelper = new ExportHelper();
            _Key = aKey;
            _ExportSelectModel = aData;
            _TaskCommand = aComm;
            _SelectedUuidList = aSelectedUuid;
            _DbConnection = DalFactory.DBManager.DBConn.GetConn(aKey);
            _StringReference = new StringReference();
        }

        /// <summary>
        /// 导出报告
        /// </summary>
        /// <returns>操作是否导出成功</returns>
        public bool ExportToClipboard()
        {
            try
            {
                // 进度条
                if (_TaskCommand.IsCancel) return false;

                // Progress total is the number of selected UUIDs, not the number of rows returned.
                int _TaskTotalCount = _SelectedUuidList.Count;
                int _TaskCurrentCount = 0;                  // 当前进行数量           

                StringBuilder _ExportSB = new StringBuilder();
                // The leading plan name column gets a header title from ExportColumnSource like any
                // other, is skipped when building the SQL column list, and carries PName in each row.
                List<string> GroupColumn = new List<string>() { ExportColumnConfig._plan_name };
                GroupColumn.AddRange(ExportColumnConfig.Group_Basic);
                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);
                if (_ExportSelectModel.NeedID)
                {
                    // The ID header comes first with its own separator, matching
                    // ModelToStringListExport, which puts the ID first in each row.
                    _ExportSB.Append("ID");
                    _ExportSB.Append("\t");
                }
                for (int i = 0; i < GroupColumn.Count; i++)
                {
                    // Titles are written in GroupColumn order, the same order in which row fields
                    // are produced.
                    _ExportSB.Append(ExportColumnSource.GroupColumn[GroupColumn[i]].Title);
                    if (i != GroupColumn.Count - 1)
                        _ExportSB.Append("\t");
                }
                if (_ExportSelectModel.ReportFilter.IsShowReport == true)
                {
                    // The leading tab separates the last group title. The date-range title matches
                    // the GetDateRange field that rows insert between group fields and report
                    // fields.
                    _ExportSB.Append("\t");
                    _ExportSB.Append("日期区间");
                    _ExportSB.Append("\t");
                    for (int i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)
                            _ExportSB.Append("\t");
                    }
                }

                if (_TaskCommand.IsCancel) return false;


                // 查询列
                List<SqlColumn> _GroupSelectColumn = new List<SqlColumn>();
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = "Name", TableName = JW_Group.TableName });
                // Requested under the ExportColumnConfig._plan_name name so each row can read
                // PName back by that same name.
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = ExportColumnConfig._plan_name, TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.OnlineStatus, TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.ID, TableName = JW_Group.TableName });
                // Name, the plan name, the online status and the ID are always selected. Configured columns are added after
                // them, and a configured name equal to one of these would be selected twice.
                foreach (string iName in GroupColumn)
                {
                    if (iName != ExportColumnConfig._plan_name)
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
                        // The report query takes the filter's start date, end date and device
                        // type. Otherwise the union command is used. Both are expected to return
                        // the plan-name column read below.
                        if (_ExportSelectModel.ReportFilter.IsShowReport == true)
                            // 查询报告数据方法
                            Pcmd = DalFactory.EditorDB.Group.GetSelectFullCommand(_DbConnection, _ExportSelectModel.ReportFilter.StartDate, _ExportSelectModel.ReportFilter.EndDate, _ExportSelectModel.ReportFilter.DeviceType, Piwh, null, null, _GroupSelectColumn.ToArray());
                        else
                            // 查询不带报告数据方法
                            Pcmd = DalFactory.EditorDB.Group.GetSelectUnionCommand(_DbConnection, Piwh, null, null, _GroupSelectColumn.ToArray());

                        // 循环查询
                        BGroup.GetDataReader(Pcmd, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The line break comes before each row, ending the header or the
                                // previous row, so the text has no trailing newline. A cancel
                                // detected right after it leaves an empty last line, but the
                                // method then returns false before that chunk is copied.
                                _ExportSB.AppendLine();

                                // 取消进程
                                if (_TaskCommand.IsCancel) return;

                                MGroup rModel = new MGroup();
                                BGroup.ReaderToModel(_Reader, rModel, _GroupSelectColumn.ToArray());
                                rModel.PName = _Reader[ExportColumnConfig._plan_name].ToString();

                                if (_ExportSelectModel.ReportFilter.IsShowReport == true)
                                {
                                    object rtmp = null;
                                    rtmp = _Reader["RCtr"];
                                    if (rtmp != DBNull.Value) rModel.RCtr = MyConvert.ToDouble(rtmp);
                                    rtmp = _Reader["RImpression"];
                                    if (rtmp != DBNull.Value) rModel.RImpression = (long)rtmp;
                                    rtmp = _Reader["RClick"];
                                    if (rtmp != DBNull.Value) rModel.RClick = (long)rtmp;
                                    rtmp = _Reader["RCpc"];
                                    if (rtmp != DBNull.Value) rModel.RCpc = MyConvert.ToDouble(rtmp);
                                    rtmp = _Reader["RCost"];
                                    if (rtmp != DBNull.Value) rModel.RCost = MyConvert.ToDouble(rtmp);
                                }

                                List<string> tmp = ModelToStringListExport(rModel, GroupColumn, ReportColumn);

                                for (int i = 0; i < tmp.Count; i++)
                                {
                                    _ExportSB.Append(tmp[i]);
                                    if (i != tmp.Count - 1)
                                        _ExportSB.Append("\t");
                                }

                                MyTools.CountIncrement(ref _TaskCurrentCount); _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });
                        // Cancelling inside the callback only leaves it; this check turns that
                        // into a false result before the clipboard is touched.
                        if (_TaskCommand.IsCancel) return false;

                        // The clipboard is set on the current Application's dispatcher at Normal
                        // priority. Each chunk writes the whole builder, so after the last chunk
                        // the clipboard holds the header and all rows.
                        Editor.Domain.Common.InvokeHelper.Invoke(System.Windows.Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        // Any chunk failure ends the export with false, but text copied after
                        // earlier chunks stays on the clipboard.
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures before the chunk loop, such as building the header, are logged and
                // reported as false.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        private List<string> ModelToStringListExport(MGroup aModel, List<string> aColumnGroup, List<string> aColumnReport)
        {
            try
            {
                // 空检测
                if (aModel == null) return null;

                List<string> rst = new List<string>();

                // 日期字符 ID
                if (_ExportSelectModel.NeedID)
                    rst.Add((aModel.ID).ToString());                           // 编码

                // 组内容
                foreach (string iName in aColumnGroup)
                    rst.Add(_StringReference.GetReference(_ExportHelper.Group_GetText(_Key, aModel, iName)));


                List<string> rReport = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport == true)
                {
                    ///show report
                    rReport.AddRange(rst);
                    // 日期范围
                    rReport.Add(_ExportSelectModel.ReportFilter.GetDateRange());
                    // 基本数据
                    foreach (string iName in aColumnReport)
                        rReport.Add(_StringReference.GetReference(_ExportHelper.Group_GetText(_Key, aModel, iName)));
                }

                // rReport stays empty unless reports are shown, so the group-only list is returned
                // in that case.
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                    return rReport;
                else
                    return rst;
            }
            catch (Exception ex)
            {
                // A failure yields null after logging.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
