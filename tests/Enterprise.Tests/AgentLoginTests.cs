using System;
using System.IO;
using Pro.PlatformQH360;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The agent sign-in (LoginHelper.ManagerLogin) over the ad platform stand-in's store.
    /// </summary>
    [Collection("EditorDb")]
    public class AgentLoginTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "agentlogin-" + Guid.NewGuid().ToString("N"));

        public AgentLoginTests()
        {
            APIConfig.StoreFolder = this._Dir;
        }

        public void Dispose()
        {
            Directory.Delete(this._Dir, true);
        }

        [Fact]
        public void ManagerLogin_AnswersCustomersWithTokens_RefusesWrongPassword()
        {
            AccountStore.Save(new AccountData() { uid = 21, userName = "c21", accessToken = "tok21" });
            Directory.CreateDirectory(Path.Combine(this._Dir, "managers"));
            File.WriteAllText(Path.Combine(this._Dir, "managers", "agent1.json"), "{\"password\":\"pw\",\"customers\":[21]}");

            ManagerLoginType _Data;
            Assert.Equal(ResultStatus.Success, LoginHelper.ManagerLogin("agent1", "pw", out _Data).Status);
            var _Customer = Assert.Single(_Data.customerList);
            Assert.Equal(21, _Customer.uid);
            Assert.Equal("c21", _Customer.userName);
            Assert.Equal("tok21", _Customer.accessToken);

            Assert.Equal(ResultStatus.Failure, LoginHelper.ManagerLogin("agent1", "bad", out _Data).Status);
            Assert.Null(_Data);
            Assert.Equal(ResultStatus.Failure, LoginHelper.ManagerLogin("nobody", "pw", out _Data).Status);
        }
    }
}
