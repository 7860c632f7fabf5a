/*
 * Builds the MySQL statements for the t_pulse_keyword_daily table through three IUpdateCommand
 * steps. Each step returns its statements in run order, or null after logging if building the list
 * throws. Two steps each add one bigint column defaulting to 0, Income or Bid. The third adds the
 * Prop flag and redefines QualityType.
 */
using System;
using System.Collections.Generic;
using Report.Model.Common;
namespace Report.Bll.UpdateDB.Keyword
{
    /// <summary>
    /// Adds Income, the same column that the account and plan daily tables also receive.
    /// </summary>
    public class KeywordReport_20170923:IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();
                //脉搏
                string c1 = "ALTER TABLE t_pulse_keyword_daily ADD COLUMN `Income` bigint(20) DEFAULT '0' COMMENT '总收入'";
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
    /// Adds Bid as a bigint defaulting to 0.
    /// </summary>
    public class KeywordReport_20180102:IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();
                //脉搏
                string c1 = "ALTER TABLE t_pulse_keyword_daily ADD COLUMN `Bid` bigint(20) DEFAULT '0' COMMENT '出价'";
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
    /// Adds the Prop flag and then redefines QualityType; the two statements touch different
    /// columns.
    /// </summary>
    public class KeywordReport_20171222 : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();

                //脉搏
                string c1 = "ALTER TABLE t_pulse_keyword_daily ADD COLUMN `Prop` int(11) DEFAULT '0' COMMENT '若是移动智能匹配关键词,0-否，1-是'";
                // MODIFY COLUMN replaces the whole definition of QualityType: it becomes NOT NULL
                // with no default and, per its comment, holds 1 for search and 2 for brand
                // promotion.
                string c2 = "ALTER TABLE t_pulse_keyword_daily MODIFY COLUMN `QualityType` int(11) NOT NULL COMMENT '推广方式 1:搜索推广 2:品牌推广'";
                rlt.Add(c1);
                rlt.Add(c2);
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
