/*
 * Builds the single MySQL statement that adds the Income column, a bigint defaulting to 0, to
 * t_pulse_plan_daily, and returns null after logging if building the list throws.
 */
using System;
using System.Collections.Generic;
using Report.Model.Common;
namespace Report.Bll.UpdateDB.Plan
{
    public class PlanReport_20170923:IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();
                //脉搏
                string c1 = "ALTER TABLE t_pulse_plan_daily ADD COLUMN `Income` bigint(20) DEFAULT '0' COMMENT '总收入'";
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
