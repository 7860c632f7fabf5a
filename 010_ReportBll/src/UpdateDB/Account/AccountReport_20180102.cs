/*
 * Builds the MySQL statements that evolve the t_pulse_account_daily table, with one IUpdateCommand
 * per schema step. Each GetCommand returns its statements as a list to be run in list order, or
 * null after logging if building the list throws. The 20171222 step creates the table, keyed on
 * AccountId, RDate and DeviceType, and then adds Prop. The other two steps each add one bigint
 * column defaulting to 0: Bid and Income.
 */
using System;
using System.Collections.Generic;
using Report.Model.Common;
namespace Report.Bll.UpdateDB.Account
{
    /// <summary>
    /// Adds the Bid column; because of DEFAULT '0', existing rows read 0 until they are written.
    /// </summary>
    public class AccountReport_20180102:IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();
                //脉搏
                string c1 = "ALTER TABLE t_pulse_account_daily ADD COLUMN `Bid` bigint(20) DEFAULT '0' COMMENT '出价'";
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

    public class AccountReport_20171222 : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();

                //脉搏
                string c1 = "CREATE TABLE `t_pulse_account_daily` (`AccountId` int(11) NOT NULL COMMENT '账户ID',`RDate` varchar(16) NOT NULL DEFAULT '' COMMENT '报告日期',`Impression` bigint(20) DEFAULT '0' COMMENT '展现量',`Click` bigint(20) DEFAULT '0' COMMENT '点击量',`Cost` bigint(20) DEFAULT '0' COMMENT '消费',`Ctr` bigint(20) NOT NULL DEFAULT '0' COMMENT '点击率',`Cpc` double NOT NULL DEFAULT '0' COMMENT '平均点击价格',`DeviceType` int(11) DEFAULT '0' COMMENT '设备类型',PRIMARY KEY (`AccountId`,`RDate`,`DeviceType`)) ENGINE=InnoDB DEFAULT CHARSET=utf8 COMMENT='账户报告'";
                // Prop is a 0/1 flag for mobile smart-match keywords. It is added by ALTER on the
                // table that c1 creates, so it must stay after c1 in the list.
                string c2 = "ALTER TABLE t_pulse_account_daily ADD COLUMN `Prop` int(11) DEFAULT '0' COMMENT '若是移动智能匹配关键词,0-否，1-是'";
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

    /// <summary>
    /// Adds the Income column as a bigint defaulting to 0, the same type used for Cost and Bid.
    /// </summary>
    public class AccountReport_20170923:IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            try
            {
                List<string> rlt = new List<string>();
                //脉搏
                string c1 = "ALTER TABLE t_pulse_account_daily ADD COLUMN `Income` bigint(20) DEFAULT '0' COMMENT '总收入'";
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
