/*
 * Shows a compared account report and refreshes it at most once per burst of updates.
 * ToUpdateAccountReport compares the incoming account IDs, in order, with the last stored ones.
 * When they differ, or when a refresh is forced, it stores the list and restarts a 200 ms
 * DispatcherTimer. The next tick clears MyReport, refills it if data remains, and stops the timer.
 * lock_data guards the stored list and IDs, and Lock_Reload guards the calls that change MyReport.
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
    /// AccountComparedReportControl.xaml 的交互逻辑
    /// </summary>
    public partial class AccountComparedReportControl : UserControl
    {
        /// <summary>
        /// The tick takes lock_data first and Lock_Reload inside it; no code here takes them in the
        /// opposite order.
        /// </summary>
        private object Lock_Reload = Pro.Common.MyTools.NewGuid(), lock_data = Pro.Common.MyTools.NewGuid();
        /// <summary>
        /// This becomes null when an empty or null list arrives, so readers check for null as well
        /// as Count.
        /// </summary>
        private List<ResGetAccList> dataS = new List<ResGetAccList>();
        /// <summary>
        /// IDs are kept in arrival order: the same accounts in a new order count as a change.
        /// </summary>
        private List<long> dataSID = new List<long>();
        private System.Windows.Threading.DispatcherTimer timer = null;
        public AccountComparedReportControl()
        {
            InitializeComponent();
            init();
        }

        private void init()
        {
            try
            {
                timer = new System.Windows.Threading.DispatcherTimer();
                // The 200 ms interval is the quiet time after the last accepted update before the
                // report is redrawn.
                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += timer_Tick;
                // The report starts empty until the first accepted update has ticked.
                ClearMyReport();
            }
            catch (Exception ee)
            {
                Log.Print.Error("Init ERROR", ee);
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                lock (lock_data)
                {
                    // Clearing comes first, so when the stored data is null or empty the report is
                    // left blank.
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
                // Stopping in finally makes each Start produce exactly one redraw, even if the
                // reload throws.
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
                    // An empty or null list does nothing here; clearing is done separately by the
                    // tick.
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
                Log.Print.Error("AccountComparedReportControl Reload Error", ee);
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
                        // A null or empty list yields an empty ID list, which matches the initial
                        // empty dataSID.
                        newIDS = aAccList.Select(c => c.AccID).ToList();
                    }
                    // Example: stored [1,2] and incoming [2,1] differ, so an update follows; with
                    // stored [] and incoming null the lists match, and nothing happens unless
                    // aForce is true.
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
                        dataSID = newIDS;
                        //更新数据
                        if (aAccList == null || aAccList.Count == 0)
                        {
                            dataS = null;
                        }
                        else
                        {
                            // The caller's list reference is kept, not a copy, and is what the
                            // tick later passes to MyReport.
                            dataS = aAccList;
                        }
                    }
                }
                if (needUpdate || aForce)
                {
                    // Stopping before Start restarts the interval, so several quick calls collapse
                    // into one redraw 200 ms after the last one.
                    if (timer.IsEnabled)
                    {
                        timer.Stop();
                    }
                    timer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("AccountComparedReportControl ToUpdateAccountReport ERROR", ex);
            }
        }
    }
}
