using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Newtonsoft.Json.Linq;

namespace Editor.BLL.Online.Download.DownloadQuality
{
    /// <summary>
    /// 保存质量度下载的数据：导出文件中关键词的质量度（quality、mobileQuality，没有为 0）按线上ID写入本地关键词，
    /// 再刷新文件中各计划的凤舞扩展的线上状态（<see cref="DownloadQualityFengWu"/>）；全部在一个事务中，失败或取消则回滚
    /// </summary>
    public class DownloadRunner
    {
        #region      字段      

        private TaskCommand task = null;

        private DownloadSelectInfo selectInfo = null;

        private string filePath = "";

        /// <summary>
        /// 每写入一个关键词回调（已写入数，总数，数据类型）
        /// </summary>
        private Action<double, double, EDataType> savedCallback = null;

        #endregion

        #region      构造方法      

        public DownloadRunner(TaskCommand aComm, DownloadSelectInfo aSelectInfo, string aFilePath, Action<double, double, EDataType> aCallback)
        {
            this.task = aComm;
            this.selectInfo = aSelectInfo;
            this.filePath = aFilePath;
            this.savedCallback = aCallback;
        }

        #endregion

        #region      方法      

        /// <summary>
        /// 写入质量度与凤舞扩展状态；取消、读文件失败或写入失败时回滚并返回 false
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Run()
        {
            return DBHelper.RunInTransaction(this.task.Key, _Conn =>
            {
                JObject _Root = JObject.Parse(File.ReadAllText(this.filePath));
                JArray _Keywords = _Root["keywordList"] as JArray ?? new JArray();
                List<long> _PlanIDs = new List<long>();
                foreach (JToken _Plan in _Root["campaignList"] as JArray ?? new JArray())
                {
                    _PlanIDs.Add((long?)_Plan["id"] ?? 0);
                }

                List<SqlWhere> _Wheres = new List<SqlWhere>() { DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.ID, 0L) };
                DbCommand _Comm = DalFactory.EditorDB.Keyword.GetUpdateCommand(_Conn, _Wheres, JW_Keyword.Quality, JW_Keyword.MobileQuality);
                double _Saved = 0;
                foreach (JToken _Item in _Keywords)
                {
                    if (this.task.IsCancel)
                    {
                        throw new OperationCanceledException();
                    }
                    DalFactory.EditorDB.Keyword.SetParameter(_Comm, JW_Keyword.ID, (long?)_Item["id"] ?? 0);
                    DalFactory.EditorDB.Keyword.SetParameter(_Comm, JW_Keyword.Quality, (int?)_Item["quality"] ?? 0);
                    DalFactory.EditorDB.Keyword.SetParameter(_Comm, JW_Keyword.MobileQuality, (int?)_Item["mobileQuality"] ?? 0);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(_Comm);
                    _Saved++;
                    if (this.savedCallback != null)
                    {
                        this.savedCallback(_Saved, _Keywords.Count, EDataType.Keyword);
                    }
                }

                if (!new DownloadQualityFengWu(this.task, _Conn, this.selectInfo, _PlanIDs, null).Download())
                {
                    throw new InvalidOperationException("凤舞扩展状态下载失败");
                }
            });
        }

        #endregion
    }
}
