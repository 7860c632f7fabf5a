/*
 * Shows the total account report with the same debounced refresh as the compared report. Each call
 * to ToUpdateAccountReport checks whether the ordered account IDs changed. If they did, or the
 * call is forced, it stores the list and restarts a 200 ms DispatcherTimer. A single tick then
 * clears MyReport, reloads it when data is present and stops the timer. The two locks keep the
 * stored data and the report updates from overlapping.
 */
using Privonex.MainSDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Pro.EditorQH360Enterprise.Controls.Account.Report
{
    /// <summary>
    /// AccountTotalReportControl.xaml 的交互逻辑
    /// </summary>
    public partial class AccountTotalReportControl : UserControl
    {
        /// <summary>
        /// lock_data protects dataS and dataSID; Lock_Reload protects clearing and filling
        /// MyReport, and the tick nests it inside lock_data.
        /// </summary>
        private object Lock_Reload = Pro.Common.MyTools.NewGuid(), lock_data = Pro.Common.MyTools.NewGuid();
        /// <summary>
        /// Null here means the last accepted update was empty.
        /// </summary>
        private List<ResGetAccList> dataS = new List<ResGetAccList>();
        private List<long> dataSID = new List<long>();
        private System.Windows.Threading.DispatcherTimer timer = null;
        public AccountTotalReportControl()
        {
            InitializeComponent();
            init();
        }

        private void init()
        {
            try
            {
                // A DispatcherTimer raises Tick on the dispatcher thread of the thread that
                // created it, so the redraw runs on the UI thread.
                timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += timer_Tick;
                ClearMyReport();
            }
            catch (Exception ee)
            {
                Log.Print.Error("Init Error", ee);
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                lock (lock_data)
                {
                    // Clearing before reloading means stale rows never remain, and an empty update
                    // leaves a blank report.
                    ClearMyReport();
                    if (dataS != null && dataS.Count > 0)
                    {
                        Reload(dataS);
                    }
                }
            }
            catch (Exception ee)
            {
                Log.Print.Error(ee);
            }
            finally
            {
                // The timer is stopped after every tick, so it fires again only when
                // ToUpdateAccountReport restarts it.
                timer.Stop();
            }
        }

        /// <summary>
        /// 清空报表
        /// </summary>
        private void ClearMyReport()
        {
            try
            {
                lock (this.Lock_Reload)
                {
                    Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, () =>
                    {
                        this.MyReport.ClearDataSource();
                    });
                }
            }
            catch (Exception ee)
            {
                Log.Print.Error(ee);
            }
        }

        private void Reload(List<Privonex.MainSDK.Models.ResGetAccList> aData)
        {
            try
            {
                lock (this.Lock_Reload)
                {
                    // The guard lets callers pass any list; an empty one leaves the cleared report
                    // untouched.
                    if (aData == null || aData.Count == 0)
                    {
                        return;
                    }
                    Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, () =>
                    {
                        this.MyReport.UpdateReportSource(aData);
                    });
                }
            }
            catch (Exception ee)
            {
                Log.Print.Error("AccountTotalReportControl Reload Error", ee);
            }
        }


        public void ToUpdateAccountReport(List<ResGetAccList> aAccList, bool aForce)
        {
            try
            {
                bool needUpdate = false;
                lock (this.lock_data)
                {
                    List<long> newIDS = new List<long>();
                    if (aAccList != null && aAccList.Count > 0)
                    {
                        // Only AccID is compared, so a change in another field of an account with
                        // the same IDs is ignored unless aForce is true.
                        newIDS = aAccList.Select(c => c.AccID).ToList();
                    }
                    // SequenceEqual compares element by element in order: [3,4] against [3,4] is
                    // no change, while [3,4] against [3] or [4,3] is a change.
                    if (dataSID.SequenceEqual(newIDS))
                    {
                        needUpdate = false;
                    }
                    else
                    {
                        needUpdate = true;
                    }
                    if (needUpdate || aForce)
                    {
                        // The IDs are replaced only together with the data, so the next call
                        // compares against what the report will show.
                        dataSID = newIDS;
                        //更新数据
                        if (aAccList == null || aAccList.Count == 0)
                        {
                            dataS = null;
                        }
                        else
                        {
                            dataS = aAccList;
                        }
                    }
                }
                if (needUpdate || aForce)
                {
                    // Restarting a running timer delays the redraw until 200 ms after this latest
                    // update.
                    if (timer.IsEnabled)
                    {
                        timer.Stop();
                    }
                    timer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("AccountXYSReportControl ToUpdateAccountReport ERROR", ex);
            }
        }
    }
}
