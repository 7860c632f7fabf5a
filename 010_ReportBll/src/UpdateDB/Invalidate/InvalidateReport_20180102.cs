/*
 * Builds the MySQL statements that add columns to t_pulse_invalidclick_daily. Each IUpdateCommand
 * returns a one-statement list, or null after logging if building it throws.
 */
using System;
using System.Collections.Generic;
using Report.Model.Common;
namespace Report.Bll.UpdateDB.Invalidate
{
    /// <summary>
    /// Adds Bid as a bigint defaulting to 0, matching the Bid column given to the other daily
    /// report tables.
    /// </summary>
    public class InvalidateReport_20180102:IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();
                //脉搏
                string c1 = "ALTER TABLE t_pulse_invalidclick_daily ADD COLUMN `Bid` bigint(20) DEFAULT '0' COMMENT '出价'";
                rlt.Add(c1);
                return rlt;
            }
            catch (Exception ex)
            {
                Report.Bll.Log.BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
    }

    /// <summary>
    /// Adds Prop, a 0/1 flag for mobile smart-match keywords; it defaults to 0, so existing rows
    /// read as not flagged.
    /// </summary>
    public class InvalidateReport_20171222 : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();

                //脉搏
                string c1 = "ALTER TABLE t_pulse_invalidclick_daily ADD COLUMN `Prop` int(11) DEFAULT '0' COMMENT '若是移动智能匹配关键词,0-否，1-是'";
                rlt.Add(c1);
                return rlt;
            }
            catch (Exception ex)
            {
                Report.Bll.Log.BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
    }
}
