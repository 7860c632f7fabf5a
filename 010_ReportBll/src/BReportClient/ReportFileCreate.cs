using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using Editor.Domain.Config;
using Report.Bll.BReportFactory.OptimizeReport;
using Report.Bll.Log;
using Pro.Common;
using Pro.QH360API.Common;
using Report.Bll.PlanReport;
using Report.Bll.ReportDB;
using Report.Bll.ReportDownload.Report;
using Report.Model.Common;
using Report.Model.CommonEnum;
using Report.Model.MReportClient;
using Report.Model.ReportDB;
using Report.Model.SQL.Model;

namespace Report.Bll.BReportClient
{
    /// <summary>
    /// 报告任务表
    /// </summary>
    public class BReportTask : BReport<MReportTask>
    {
    }

    /// <summary>
    /// 报告文件表
    /// </summary>
    public class BReportFile : BReport<MReportFile>
    {
    }

    /// <summary>
    /// 生成报告：下载账户本期与对比期的账户、计划报告，再写出报告文件并记入报告文件表
    /// </summary>
    public class ReportFileCreate
    {
        /// <summary>
        /// 报告文件的文件夹（其下每账户一个文件夹）
        /// </summary>
        public static string ReportFolder = Path.Combine(EditorConfig.SysBaseFilePath, "ReportFile");

        private readonly TaskCommand mTask;

        public ReportFileCreate(TaskCommand aTask)
        {
            mTask = aTask;
        }

        /// <summary>
        /// 生成报告；成功时 ReportFileInfo 为已生成的文件
        /// </summary>
        public bool Create(TaskMate aTaskMate)
        {
            OptimizeReportConfig _Config = aTaskMate.TaskReportConfig;
            DBKey _ClientKey = new DBKey() { DBType = Model.CommEnum.EDBType.ReportClientDB, Key = _Config.AccountID.ToString() };
            MReportFile _File = new MReportFile()
            {
                FileUuid = aTaskMate.TaskUuid,
                AccountID = _Config.AccountID,
                AccountName = _Config.AccountName,
                FileCreateTime = DateTime.Now,
                FileExtension = (byte)_Config.Extension,
                FileName = _Config.FileName,
                FileStatus = 3,
                ReportStartDate = _Config.CurrentStartDate,
                ReportEndDate = _Config.CurrentEndDate,
                ReportDetails = MyJson.SerializeObject(_Config),
                ReportType = 1
            };
            aTaskMate.ReportFileInfo = _File;
            SetState(aTaskMate, ReportTaskState.Start);
            try
            {
                //下载报告：本期与对比期的账户、计划报告
                TaskCommand _Download = mTask ?? new TaskCommand();
                _Download.Key = new DBKey() { DBType = Model.CommEnum.EDBType.Report, Key = _Config.AccountID.ToString() };
                //下载失败（平台拒绝调用）时报告失败；没有数据的日子不算失败
                bool _Failed = false;
                Func<IReportManager, IReportManager> _Heard = aManager =>
                {
                    aManager.APIFailureCallBack += (aResult, aType, aFlag) => { if (aResult.Status != ResultStatus.Success) _Failed = true; };
                    return aManager;
                };
                List<Action> _Missions = new List<Action>()
                {
                    () => _Heard(new AccountReportManager(_Download)).StartMission(_Config.CurrentStartDate, _Config.CurrentEndDate),
                    () => _Heard(new AccountReportManager(_Download)).StartMission(_Config.RelativeStartDate, _Config.RelativeEndDate),
                    () => _Heard(new PlanReportManager(_Download)).StartMission(_Config.CurrentStartDate, _Config.CurrentEndDate),
                };
                for (int i = 0; i < _Missions.Count; i++)
                {
                    if (_Download.IsCancel)
                    {
                        return false;
                    }
                    _Missions[i]();
                    _Download.ReportValue(i + 1, _Missions.Count + 1, _Config);
                }
                if (_Failed)
                {
                    BllLog.Bll.Print.Error("生成报告失败：报告下载失败");
                    return false;
                }

                //写出报告文件
                string _Folder = Path.Combine(ReportFolder, _Config.AccountID.ToString());
                Directory.CreateDirectory(_Folder);
                string _Name = _Config.FileName.EndsWith(".") ? _Config.FileName + _Config.Extension : _Config.FileName + "." + _Config.Extension;
                _File.FilePath = Path.Combine(_Folder, _Name);
                WriteSheet(_File.FilePath, _Config.Extension, GetRows(_Download.Key, _Config));
                _File.FileStatus = 2;
                _Download.ReportValue(_Missions.Count + 1, _Missions.Count + 1, _Config);
                return true;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error("生成报告失败", ex);
                return false;
            }
            finally
            {
                BReportFile.Insert(_ClientKey, new List<MReportFile>() { _File });
                SetState(aTaskMate, ReportTaskState.Stop);
            }
        }

        private static void SetState(TaskMate aTaskMate, ReportTaskState aState)
        {
            aTaskMate.TaskState = aState;
            if (aTaskMate.TaskStatusCallback != null)
            {
                aTaskMate.TaskStatusCallback(aTaskMate);
            }
        }

        /// <summary>
        /// 报告的行：抬头、总览（本期与对比期）、每日数据、消费最高的计划
        /// </summary>
        public static List<object[]> GetRows(DBKey aKey, OptimizeReportConfig aConfig)
        {
            List<MAccountRpt> _Days = BAccountRpt.GetList(aKey, new List<SqlWhere>(), null, null) ?? new List<MAccountRpt>();
            Func<DateTime, DateTime, List<MAccountRpt>> _InRange = (aStart, aEnd) => _Days.FindAll(d => d.RDate.Date >= aStart.Date && d.RDate.Date <= aEnd.Date);
            List<object[]> _Rows = new List<object[]>();
            _Rows.Add(new object[] { "账户", aConfig.AccountName, aConfig.AccountID });
            _Rows.Add(new object[] { "日期", aConfig.CurrentStartDate.ToString("yyyy-MM-dd"), aConfig.CurrentEndDate.ToString("yyyy-MM-dd") });
            if (aConfig.IsTotalView)
            {
                _Rows.Add(new object[] { });
                _Rows.Add(new object[] { "时间段", "展示", "点击", "消费", "点击均价", "点击率" });
                _Rows.Add(TotalRow(aConfig.CurrentStartDate, aConfig.CurrentEndDate, _InRange(aConfig.CurrentStartDate, aConfig.CurrentEndDate)));
                _Rows.Add(TotalRow(aConfig.RelativeStartDate, aConfig.RelativeEndDate, _InRange(aConfig.RelativeStartDate, aConfig.RelativeEndDate)));
            }
            if (aConfig.IsCostView)
            {
                _Rows.Add(new object[] { });
                _Rows.Add(new object[] { "日期", "设备", "展示", "点击", "消费" });
                foreach (MAccountRpt _Day in _InRange(aConfig.CurrentStartDate, aConfig.CurrentEndDate).OrderBy(d => d.RDate).ThenBy(d => d.RType))
                {
                    _Rows.Add(new object[] { _Day.RDate.ToString("yyyy-MM-dd"), _Day.RType.ToString(), _Day.RImpression, _Day.RClick, _Day.RCost });
                }
            }
            if (aConfig.IsTopData)
            {
                _Rows.Add(new object[] { });
                _Rows.Add(new object[] { "计划", "展示", "点击", "消费" });
                List<MPlan> _Plans = (BPlan.GetList(aKey, new List<SqlWhere>(), null, null) ?? new List<MPlan>())
                    .FindAll(p => p.RDate.Date >= aConfig.CurrentStartDate.Date && p.RDate.Date <= aConfig.CurrentEndDate.Date);
                foreach (var _Plan in _Plans.GroupBy(p => p.PlanID).Select(g => new { Name = g.First().PlanName, Impression = g.Sum(p => p.RImpression), Click = g.Sum(p => p.RClick), Cost = g.Sum(p => p.RCost) }).OrderByDescending(p => p.Cost).Take(10))
                {
                    _Rows.Add(new object[] { _Plan.Name, _Plan.Impression, _Plan.Click, _Plan.Cost });
                }
            }
            return _Rows;
        }

        private static object[] TotalRow(DateTime aStart, DateTime aEnd, List<MAccountRpt> aDays)
        {
            long _Impression = aDays.Sum(d => d.RImpression);
            long _Click = aDays.Sum(d => d.RClick);
            double _Cost = aDays.Sum(d => d.RCost);
            return new object[] { aStart.ToString("yyyy-MM-dd") + "~" + aEnd.ToString("yyyy-MM-dd"), _Impression, _Click, Math.Round(_Cost, 2),
                _Click == 0 ? 0 : Math.Round(_Cost / _Click, 2), _Impression == 0 ? 0 : Math.Round((double)_Click / _Impression, 4) };
        }

        /// <summary>
        /// 写出一张表：xlsx 为 Office Open XML 工作簿，xls 为 XML 表格（Excel 2003 的 SpreadsheetML）
        /// </summary>
        public static void WriteSheet(string aPath, FileExtension aExtension, List<object[]> aRows)
        {
            Func<object, bool> _IsNumber = v => v is long || v is int || v is double;
            if (aExtension == FileExtension.xls)
            {
                StringBuilder _Xml = new StringBuilder("<?xml version=\"1.0\"?><?mso-application progid=\"Excel.Sheet\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Report\"><Table>");
                foreach (object[] _Row in aRows)
                {
                    _Xml.Append("<Row>");
                    foreach (object _Cell in _Row)
                    {
                        _Xml.Append("<Cell><Data ss:Type=\"" + (_IsNumber(_Cell) ? "Number" : "String") + "\">" + SecurityElement.Escape(Convert.ToString(_Cell, System.Globalization.CultureInfo.InvariantCulture)) + "</Data></Cell>");
                    }
                    _Xml.Append("</Row>");
                }
                File.WriteAllText(aPath, _Xml.Append("</Table></Worksheet></Workbook>").ToString(), Encoding.UTF8);
                return;
            }
            StringBuilder _Sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            foreach (object[] _Row in aRows)
            {
                _Sheet.Append("<row>");
                foreach (object _Cell in _Row)
                {
                    string _Text = SecurityElement.Escape(Convert.ToString(_Cell, System.Globalization.CultureInfo.InvariantCulture));
                    _Sheet.Append(_IsNumber(_Cell) ? "<c><v>" + _Text + "</v></c>" : "<c t=\"inlineStr\"><is><t>" + _Text + "</t></is></c>");
                }
                _Sheet.Append("</row>");
            }
            _Sheet.Append("</sheetData></worksheet>");
            const string _Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            Dictionary<string, string> _Parts = new Dictionary<string, string>()
            {
                { "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                { "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + _Rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                { "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + _Rel + "\"><sheets><sheet name=\"Report\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                { "xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + _Rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                { "xl/worksheets/sheet1.xml", _Sheet.ToString() }
            };
            File.Delete(aPath);
            using (ZipArchive _Zip = ZipFile.Open(aPath, ZipArchiveMode.Create))
            {
                foreach (var _Part in _Parts)
                {
                    using (StreamWriter _Writer = new StreamWriter(_Zip.CreateEntry(_Part.Key).Open(), new UTF8Encoding(false)))
                    {
                        _Writer.Write(_Part.Value);
                    }
                }
            }
        }
    }
}
