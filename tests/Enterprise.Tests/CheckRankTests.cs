using System;
using System.Collections.Generic;
using System.IO;
using Editor.BLL.CheckRank;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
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
            QueryActuality.ClearDictionary();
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

        private static TaskCommand Task()
        {
            return new TaskCommand() { Key = new DBKey() { DBType = EDBType.EditorDB, Key = AccID.ToString() } };
        }

        [Fact]
        public void QueryPriceRank_GathersPricesAndBothRanksOfAStoredKeyword()
        {
            this.SeedKeyword(41, "roses", "{\"left\":{\"ranking\":1}}", "{\"right\":{\"ranking\":2}}");
            AccountStore.Use(AccID, true, aData =>
            {
                JObject _Keyword = aData.List("keyword").Find(aItem => (long)aItem["id"] == 41);
                _Keyword["pcLeftPrice"] = 2.5;
                _Keyword["pcLowestPrice"] = 0.4;
                return true;
            });
            TaskCommand _Task = Task();

            Assert.True(QueryActuality.QueryPriceRank(_Task, _Task.Key, new List<MKeywordRank>() { new MKeywordRank() { KeywordId = 41, Keyword = "roses", Region = "北京" } }, EQueryType.QueryAll));

            QueryResult _Result = QueryActuality.IDResultRankDit[41];
            Assert.Equal("左1", _Result.ResultPC);
            Assert.Equal("右2", _Result.ResultMobile);
            Assert.True(_Result.PCStatus && _Result.MoStatus && _Result.PriceStatus);
            Assert.Equal("北京", _Result.RankRegion);
            Assert.Equal(2.5, _Result.MQueryPrice.PCLeftPrice);
            // a price the platform does not give is taken as 0
            Assert.Equal(0.0, _Result.MQueryPrice.PCLeftThreePrice);
            Assert.Equal(0.4, _Result.MQueryPrice.PCLowestPrice);
        }

        [Fact]
        public void QueryPriceRank_PCFailureIsRecordedUnderPCAndKeepsTheMobileRank()
        {
            this.SeedKeyword(42, "tulips", "{\"left\":{\"ranking\":1}}", "{\"left\":{\"ranking\":3}}");
            // one call left today: the mobile query (first) is answered, the PC query is refused
            AccountStore.Use(AccID, true, aData =>
            {
                aData.quotaDate = DateTime.Now.ToString("yyyy-MM-dd");
                aData.quotaUsed = APIConfig.DailyQuota - 1;
                return true;
            });
            TaskCommand _Task = Task();

            QueryActuality.QueryPriceRank(_Task, _Task.Key, new List<MKeywordRank>() { new MKeywordRank() { KeywordId = 42, Keyword = "tulips" } }, EQueryType.QueryRank);

            QueryResult _Result = QueryActuality.IDResultRankDit[42];
            Assert.True(_Result.MoStatus);
            Assert.Equal("左3", _Result.ResultMobile);
            Assert.Null(_Result.MoErrormsg);
            Assert.False(_Result.PCStatus);
            Assert.NotNull(_Result.PCErrormsg);
            Assert.Equal(_Result.PCErrormsg, QueryActuality.IDResultErrorDit[42].PCErrormsg);
            Assert.Null(QueryActuality.IDResultErrorDit[42].MoErrormsg);
        }
    }
}
