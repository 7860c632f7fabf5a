using System;
using System.Collections.Generic;
using System.IO;
using Editor.BLL.EditorUser;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Privonex.MainSDK.Models;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's local user table (JW_User in the EditorUser database) through BUser.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorUserTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "editoruser-" + Guid.NewGuid().ToString("N"));

        public EditorUserTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
        }

        public void Dispose()
        {
            DalFactory.DBManager.DBConn.DeleteDatabase(new DBKey() { DBType = EDBType.EditorUser, Key = EDBType.EditorUser.ToString() });
            Directory.Delete(this._Dir, true);
        }

        [Fact]
        public void AddUpdateListDelete()
        {
            Assert.Empty(BUser.GetList());
            Assert.True(BUser.AddUserData(new ResGetAccList() { AccID = 11, AccName = "a", LName = "la", AccessToken = "t1", PA_Name = "" }));
            Assert.True(BUser.AddUserData(new ResGetAccList() { AccID = 12, AccName = "b", LName = "lb", AccessToken = "t2", PA_Name = "agent" }));
            Assert.False(BUser.AddUserData(new ResGetAccList() { AccID = 11, AccName = "again" }));

            Assert.True(BUser.UpdateUserData(new ResGetAccList() { AccID = 11, AccName = "a2", LName = "la2", AccessToken = "t3", PA_Name = "" }));
            Assert.False(BUser.UpdateUserData(new ResGetAccList() { AccID = 99, AccName = "none" }));

            var _List = BUser.GetList();
            Assert.Equal(2, _List.Count);
            var _First = _List.Find(aUser => aUser.ID == 11);
            Assert.Equal("a2", _First.AccountName);
            Assert.Equal("la2", _First.LoginName);
            Assert.Equal("t3", _First.AccessToken);
            Assert.Equal("agent", _List.Find(aUser => aUser.ID == 12).AgentName);

            BUser.DeleteUserData(11);
            Assert.Single(BUser.GetList());
            BUser.DeleteUserData(new List<long>() { 12 });
            Assert.Empty(BUser.GetList());
        }
    }
}
