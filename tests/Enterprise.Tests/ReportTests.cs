using System.Collections.Generic;
using Report.Bll.UpdateDB.Account;
using Report.Model.CommEnum;
using Report.Model.Common;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The report side (Report.Bll).
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void UpdateCommand_AccountTableCreatedBeforeItIsAltered()
        {
            List<string> _Commands = new AccountReport_20171222().GetCommand(new DBKey() { DBType = EDBType.Report, Key = "1" });
            Assert.Equal(2, _Commands.Count);
            Assert.StartsWith("CREATE TABLE `t_pulse_account_daily`", _Commands[0]);
            Assert.StartsWith("ALTER TABLE t_pulse_account_daily ADD COLUMN `Prop`", _Commands[1]);
        }
    }
}
