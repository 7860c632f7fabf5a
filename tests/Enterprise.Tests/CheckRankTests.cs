using System;
using System.IO;
using Editor.BLL.CheckRank;
using Editor.BLL.Factory;
using Newtonsoft.Json.Linq;
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using Xunit;
using RankRequest = Pro.QH360API.Model.Request.ToolRequest.RealTimeQueryResultType;
using RankResponse = Pro.QH360API.Model.Response.ToolResponse.RealTimeQueryResultType;

namespace Enterprise.Tests
{
    /// <summary>
    /// The keyword rank check's text (ConverTypeString) over the real-time rank the ad platform (the stand-in's store)
    /// answers for a keyword of the bound account.
    /// </summary>
    [Collection("EditorDb")]
    public class CheckRankTests : IDisposable
    {
        private const long AccID = 8301;

        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "checkrank-" + Guid.NewGuid().ToString("N"));

        public CheckRankTests()
        {
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            AccountStore.Save(new AccountData() { uid = AccID, accessToken = "tok", userName = "acc", status = 1 });
            AccountManager.GetAccountByID = aAccID => aAccID == AccID ? new ResGetAccList() { AccID = AccID, AccessToken = "tok" } : null;
        }

        public void Dispose()
        {
            AccountManager.GetAccountByID = null;
            Directory.Delete(this._Dir, true);
        }

        private void SeedKeyword(long aId, string aWord, string aRankPC, string aRankMobile)
        {
            AccountStore.Use(AccID, true, aData =>
            {
                JObject _Keyword = new JObject() { ["id"] = aId, ["groupId"] = 1, ["word"] = aWord };
                if (aRankPC != null)
                {
                    _Keyword["rankPC"] = JObject.Parse(aRankPC);
                }
                if (aRankMobile != null)
                {
                    _Keyword["rankMobile"] = JObject.Parse(aRankMobile);
                }
                aData.List("keyword").Add(_Keyword);
                return true;
            });
        }

        private static string RankText(string aWord, string aType)
        {
            RankResponse _Rank;
            APIResult _Result = new ToolService(AuthHeaderFactory.GetAuthHeaderByID(AccID)).realTimeQueryResult(new RankRequest() { queryInfo = aWord, type = aType, os = aType == PublicEnum.MOBILE ? ToolService.OSANDROID : null }, out _Rank);
            Assert.Equal(ResultStatus.Success, _Result.Status);
            return ConverTypeString.GetRankByResultAPI(_Rank, aType);
        }

        [Fact]
        public void RankTextShowsTheStoredPositionForEachDevice()
        {
            this.SeedKeyword(31, "flowers", "{\"right\":{\"ranking\":3}}", "{\"left\":{\"ranking\":2}}");

            Assert.Equal("右3", RankText("flowers", PublicEnum.PC));
            Assert.Equal("左2", RankText("flowers", PublicEnum.MOBILE));
        }

        [Fact]
        public void RankTextTakesLeftBeforeRightAndBottomAndMarksNoPlaceByDevice()
        {
            this.SeedKeyword(32, "both", "{\"left\":{\"ranking\":4},\"right\":{\"ranking\":1}}", "{\"bottom\":{\"ranking\":5}}");
            this.SeedKeyword(33, "nowhere", null, null);

            Assert.Equal("左4", RankText("both", PublicEnum.PC));
            // bottom is shown as the right side
            Assert.Equal("右5", RankText("both", PublicEnum.MOBILE));
            // not placed: the position's own text on PC, nothing on mobile
            Assert.Equal("无", RankText("nowhere", PublicEnum.PC));
            Assert.Equal("", RankText("nowhere", PublicEnum.MOBILE));
        }
    }
}
