/*
 * Looks up keyword bid prices and live mobile and PC rankings through the QH360API services,
 * running the calls in parallel. The results are gathered in three static concurrent dictionaries
 * keyed by keyword id. QueryPriceRank first looks up prices in batches of five ids through
 * QueryPrice. It then queries each keyword's rankings through QueryKeyWord and QueryRank, and for
 * QueryAll it merges the prices into the rank dictionary. Nothing except ClearDictionary empties
 * the dictionaries. TryAdd never replaces an existing key, so entries left from an earlier run
 * stay in place and count toward progress unless the dictionaries are cleared first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Pro.QH360API.Common;
using Editor.BLL.Factory;
using Pro.QH360API.Services;
using Pro.Common;
using Pro.QH360API.Model.Request.ToolRequest;
using Pro.QH360API.Model.Response.KeywordResponse;

namespace Editor.BLL.CheckRank
{
    public class QueryActuality
    {
        /// <summary>
        /// Caps the number of worker threads in every Parallel.ForEach in this class. Being a
        /// static field, it applies to all callers.
        /// </summary>
        private static int totalCount = 4;
        /// <summary>
        /// PC查询出价保存的集合
        /// </summary>
        public static ConcurrentDictionary<long, QueryResult> IDResultPriceDit = new ConcurrentDictionary<long, QueryResult>();
        /// <summary>
        /// PC查询排名保存的集合
        /// </summary>
        public static ConcurrentDictionary<long, QueryResult> IDResultRankDit = new ConcurrentDictionary<long, QueryResult>();
        /// <summary>
        /// 排名错误信息的保存的集合
        /// </summary>
        public static ConcurrentDictionary<long, QueryResult> IDResultErrorDit = new ConcurrentDictionary<long, QueryResult>();
        /// <summary>
        /// 查询出价和排名
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aDbkey"></param>
        /// <param name="aQueryList"></param>
        /// <param name="aQueryType"></param>
        /// <returns></returns>
        public static bool QueryPriceRank(TaskCommand aComm, DBKey aDbkey, List<MKeywordRank> aQueryList, EQueryType aQueryType)
        {

            try
            {
                //查出价
                if (aQueryType == EQueryType.QueryAll || aQueryType == EQueryType.QueryPrice)
                {
                    // Splits the keyword ids into batches of at most five for getInfoByIdList; for
                    // example, 12 keywords become batches of 5, 5 and 2. Each batch is a copy,
                    // because keyID is cleared and reused.
                    List<List<long>> listKeyid = new List<List<long>>();
                    List<long> keyID = new List<long>();
                    foreach (var item in aQueryList)
                    {
                        keyID.Add(item.KeywordId);
                        if (keyID.Count >= 5)
                        {
                            listKeyid.Add(new List<long>(keyID.ToArray()));
                            keyID.Clear();
                        }

                    }
                    if (keyID.Count > 0)
                    {
                        listKeyid.Add(new List<long>(keyID.ToArray()));
                        keyID.Clear();
                    }
                    // Cancellation is checked when each batch starts. The return only ends that
                    // iteration, so every batch that starts after cancelling calls Complate(false)
                    // again; batches already running finish their calls.
                    Parallel.ForEach(listKeyid, new ParallelOptions() { MaxDegreeOfParallelism = totalCount }, keyIDList =>
                    {
                        if (aComm.IsCancel)
                        {
                            aComm.Complate(false);
                            return;
                        }
                        QueryActuality.QueryPrice(aComm, aDbkey, keyIDList);
                        //区分返回进度和信息显示
                        if (aQueryType == EQueryType.QueryAll)
                        {
                            // In QueryAll each keyword counts once for price and once for rank, so
                            // the total is doubled: with 10 keywords, the first full batch reports
                            // "5/20". The count is the size of the dictionary, so ids stored with
                            // an error also count.
                            aComm.ReportMessage(IDResultPriceDit.Count + "/" + aQueryList.Count * 2);
                            aComm.ReportValue(IDResultPriceDit.Count, aQueryList.Count * 2);
                        }
                        else
                        {
                            aComm.ReportValue(IDResultPriceDit.Count, aQueryList.Count);
                            aComm.ReportMessage(IDResultPriceDit.Count + "/" + aQueryList.Count);
                        }


                    });

                }
                //查排名
                if (aQueryType == EQueryType.QueryAll || aQueryType == EQueryType.QueryRank)
                {
                    // One iteration per keyword, each making a mobile and a PC ranking call.
                    // Because Parallel.ForEach returns only after all price batches finish,
                    // ranking always starts after pricing.
                    Parallel.ForEach(aQueryList, new ParallelOptions() { MaxDegreeOfParallelism = totalCount }, keyword =>
                    {
                        if (aComm.IsCancel)
                        {
                            aComm.Complate(false);
                            return;
                        }
                        //查询排名
                        QueryActuality.QueryKeyWord(aComm, aDbkey, keyword);
                        //区分返回进度和信息显示
                        if (aQueryType == EQueryType.QueryAll)
                        {
                            // Adds the price count to the rank count so that QueryAll progress
                            // keeps rising from where the price phase stopped, up to twice the
                            // number of keywords.
                            aComm.ReportMessage((IDResultRankDit.Count + IDResultPriceDit.Count) + "/" + aQueryList.Count * 2);
                            aComm.ReportValue(IDResultRankDit.Count + IDResultPriceDit.Count, aQueryList.Count * 2);
                        }
                        else
                        {
                            aComm.ReportValue(IDResultRankDit.Count, aQueryList.Count);
                            aComm.ReportMessage(IDResultRankDit.Count + "/" + aQueryList.Count);
                        }


                    });
                }
                //将排名出价整理到一个类中
                if (aQueryType == EQueryType.QueryAll)
                {
                    //计算出价
                    foreach (var item in IDResultPriceDit)
                    {
                        // A keyword that already has a rank entry gets the price fields copied
                        // onto it. A keyword with only a price gets a new entry holding just the
                        // price fields, so after QueryAll the rank dictionary holds every keyword
                        // that got either result.
                        if (IDResultRankDit.ContainsKey(item.Key))
                        {
                            IDResultRankDit[item.Key].PriceStatus = item.Value.PriceStatus;
                            IDResultRankDit[item.Key].PriceErrormsg = item.Value.PriceErrormsg;
                            IDResultRankDit[item.Key].MQueryPrice = item.Value.MQueryPrice;
                        }
                        else
                        {
                            QueryResult aResultModle = new QueryResult();
                            aResultModle.PriceStatus = item.Value.PriceStatus;
                            aResultModle.PriceErrormsg = item.Value.PriceErrormsg;
                            aResultModle.MQueryPrice = item.Value.MQueryPrice;
                            IDResultRankDit.TryAdd(item.Key, aResultModle);

                        }

                    }

                }
                // True means no exception reached this method. A cancelled run, or keywords whose
                // calls failed, still return true.
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("QueryPriceRank", ex);
                return false;
            }
        }

        /// <summary>
        /// Price-only version of the first phase of QueryPriceRank. It uses the same five-id
        /// batching and progress against the plain keyword count, and does no merge into the rank
        /// dictionary. It has no catch of its own, and it always returns true once the loop ends.
        /// </summary>
        public static bool QuerPrice(TaskCommand aComm, DBKey aDbkey, List<long> keywords)
        {
            List<List<long>> listKeyid = new List<List<long>>();
            List<long> keyID = new List<long>();
            foreach (var item in keywords)
            {
                keyID.Add(item);
                if (keyID.Count >= 5)
                {
                    listKeyid.Add(new List<long>(keyID.ToArray()));
                    keyID.Clear();
                }
    
            }
            if (keyID.Count > 0)
            {
                listKeyid.Add(new List<long>(keyID.ToArray()));
                keyID.Clear();
            }
            Parallel.ForEach(listKeyid, new ParallelOptions() { MaxDegreeOfParallelism = totalCount }, keyIDList =>
            {
                if (aComm.IsCancel)
                {
                    aComm.Complate(false);
                    return;
                }
                QueryActuality.QueryPrice(aComm, aDbkey, keyIDList);
                aComm.ReportValue(IDResultPriceDit.Count, keywords.Count);
                aComm.ReportMessage(IDResultPriceDit.Count + "/" + keywords.Count);
            });
            return true;
        }


        /// <summary>
        /// 查询出价
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <param name="keyIDList"></param>
        /// <returns></returns>
        private static bool QueryPrice(TaskCommand c, DBKey d, List<long> keyIDList)
        {
            // Fetches prices for one batch with a single API call. It stores one entry per
            // returned keyword and marks the ids listed in Failures as failed. It returns false
            // only when the command is cancelled or an exception is caught.
            try
            {
                if (c.IsCancel)
                {
                    return false;
                }
                GetInfoByIdListType aRealTimeRankList = null;
                APIResult aObjectResult = null;
                // The call fills aRealTimeRankList through its out parameter; the status and
                // failures come back in aObjectResult.
                aObjectResult = new KeywordService(AuthHeaderFactory.GetAuthHeaderByID(d.Key)).getInfoByIdList(keyIDList, out aRealTimeRankList);
                // PartialSuccess still stores the keywords that came back. Any other status skips
                // straight to the failure handling.
                if (aObjectResult.Status == ResultStatus.Success || aObjectResult.Status == ResultStatus.PartialSuccess)
                {
                    foreach (var item in aRealTimeRankList.keywordList)
                    {
                        QueryResult aResult = new QueryResult();
                        aResult.MQueryPrice.PCLeftPrice = item.pcLeftPrice;
                        aResult.MQueryPrice.PCLeftThreePrice = item.pcLeft3Price;
                        aResult.MQueryPrice.PCLowestPrice = item.pcLowestPrice;

                        // A missing price is stored as 0.0, so a zero price can mean either no
                        // value or a real zero.
                        if (!item.pcLeftPrice.HasValue)
                        {
                            aResult.MQueryPrice.PCLeftPrice = 0.0;
                        }
                        if (!item.pcLeft3Price.HasValue)
                        {
                            aResult.MQueryPrice.PCLeftThreePrice = 0.0;
                        }
                        if (!item.pcLowestPrice.HasValue)
                        {
                            aResult.MQueryPrice.PCLowestPrice = 0.0;
                        }
                        // If the id is already present, for example from an earlier unclered run,
                        // the stored entry is kept and this one is dropped.
                        IDResultPriceDit.TryAdd(item.id, aResult);
                    }
                }
                // For an id that already has a price entry, the entry is marked failed with the
                // failure message. Otherwise a new entry is added that holds only the error, so
                // the id still counts toward progress.
                if (aObjectResult.Failures != null)
                {
                    foreach (var item in aObjectResult.Failures.ToList())
                    {
                        if (IDResultPriceDit.ContainsKey(item.id))
                        {
                            IDResultPriceDit[item.id].PriceErrormsg = item.message;
                            IDResultPriceDit[item.id].PriceStatus = false;
                        }
                        else
                        {
                            QueryResult aResult = new QueryResult();
                            aResult.PriceErrormsg = item.message;
                            aResult.PriceStatus = false;
                            IDResultPriceDit.GetOrAdd(item.id, aResult);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("QueryPrice", ex);
                return false;
            }

        }
        /// <summary>
        /// 查询单个关键词的排名
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <param name="aKeyWord"></param>
        /// <returns></returns>
        private static bool QueryKeyWord(TaskCommand c, DBKey d, MKeywordRank aKeyWord)
        {
            try
            {

                // Mobile ranking request for the keyword text and region, sent as Android.
                RealTimeQueryResultType aRealTimeRank = new RealTimeQueryResultType()
                {
                    queryInfo = aKeyWord.Keyword,
                    region = aKeyWord.Region,
                    type = PublicEnum.MOBILE,
                    os = ToolService.OSANDROID,
                };
                // PC ranking request for the same keyword and region, with no OS set.
                RealTimeQueryResultType aRealTimeRankPC = new RealTimeQueryResultType()
                {
                    type = PublicEnum.PC,
                    queryInfo = aKeyWord.Keyword,
                    region = aKeyWord.Region,
                };
                // Both ranking calls write into this one result object. It is stored even when
                // both calls fail, because QueryKeyWord ignores what QueryRank returns.
                QueryResult aResult = new QueryResult();
                aResult.KeyWordid = aKeyWord.KeywordId;
                aResult.RankRegion = aKeyWord.Region;
                // The mobile query runs before the PC query.
                QueryRank(c, d, aRealTimeRank, aResult);
                QueryRank(c, d, aRealTimeRankPC, aResult);
                // TryAdd leaves any entry already stored for this keyword id unchanged.
                IDResultRankDit.TryAdd(aResult.KeyWordid, aResult);
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("QueryKeyWord", ex);
                return false;
            }
        }
        /// <summary>
        /// 查询排名
        /// </summary>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <param name="aRealTimeRank"></param>
        /// <param name="aResult"></param>
        private static bool QueryRank(TaskCommand c, DBKey d, RealTimeQueryResultType aRealTimeRank, QueryResult aResult)
        {
            // Runs one ranking call and writes its outcome into aResult. Any failure message also
            // goes to IDResultErrorDit under the same keyword id.
            try
            {
                Pro.QH360API.Model.Response.ToolResponse.RealTimeQueryResultType aRealTimeResult = null;
                // The request's type field picks which branch below handles the response and which
                // status, text and error fields of aResult it fills.
                APIResult aObjectResult = new ToolService(AuthHeaderFactory.GetAuthHeaderByID(d.Key)).realTimeQueryResult(aRealTimeRank, out aRealTimeResult);
                if (aRealTimeRank.type == PublicEnum.MOBILE)
                {
                    if (aObjectResult.Status == ResultStatus.Success)
                    {
                        // The mobile text uses ConvertType's labels, for example "左3".
                        string xresult = ConverTypeString.GetRankByResultAPI(aRealTimeResult, PublicEnum.MOBILE);
                        aResult.ResultMobile = xresult;
                        aResult.MoStatus = true;
                    }
                    else
                    {
                        if (aObjectResult.Failures != null && aObjectResult.Failures.Count > 0)
                        {
                            // Only the first failure message is kept. It goes into aResult and
                            // into IDResultErrorDit.
                            aResult.MoErrormsg = aObjectResult.Failures[0].message;
                            aResult.MoStatus = false;
                            // The mobile call runs first, so this branch normally creates the
                            // error entry. If one already exists, only its mobile message is
                            // updated.
                            if (IDResultErrorDit.ContainsKey(aResult.KeyWordid))
                            {
                                IDResultErrorDit[aResult.KeyWordid].MoErrormsg = aObjectResult.Failures[0].message;
                            }
                            else
                            {
                                QueryResult aQueryErrorResult = new QueryResult();
                                aQueryErrorResult.MoErrormsg = aObjectResult.Failures[0].message;
                                aQueryErrorResult.MoStatus = false;
                                IDResultErrorDit.TryAdd(aResult.KeyWordid, aQueryErrorResult);
                            }
                        }
                        else
                        {
                            //没有失败原因表示请求发送之前抛出异常（网络原因）
                            return false;
                        }

                    }

                }
                else //PC查询排名
                {

                    if (aObjectResult.Status == ResultStatus.Success)
                    {
                        string xresult = ConverTypeString.GetRankByResultAPI(aRealTimeResult, PublicEnum.PC);
                        aResult.ResultPC = xresult;
                        aResult.PCStatus = true;
                    }
                    else
                    {
                        if (aObjectResult.Failures != null && aObjectResult.Failures.Count > 0)
                        {
                            aResult.PCErrormsg = aObjectResult.Failures[0].message;
                            // If the mobile call already failed, its error entry exists and only
                            // the PC message is added to it. Otherwise a new entry is created with
                            // PCStatus false.
                            if (IDResultErrorDit.ContainsKey(aResult.KeyWordid))
                            {
                                IDResultErrorDit[aResult.KeyWordid].PCErrormsg = aObjectResult.Failures[0].message;
                            }
                            else
                            {
                                QueryResult aQueryErrorResult = new QueryResult();
                                aQueryErrorResult.PCErrormsg = aObjectResult.Failures[0].message;
                                aQueryErrorResult.PCStatus = false;
                                IDResultErrorDit.TryAdd(aResult.KeyWordid, aQueryErrorResult);
                            }
                            aResult.PCStatus = false;
                        }
                        else
                        {
                            //没有失败原因表示请求发送之前抛出异常（网络原因）
                            return false;
                        }

                    }


                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("QueryKeyWord", ex);
                return false;
            }
        }

        /// <summary>
        /// 根据UUID获取关键词ID
        /// </summary>
        /// <param name="aDbkey"></param>
        /// <param name="UUIDList"></param>
        public static List<long> GetIDByUUID(DBKey aDbkey, List<long> UUIDList)
        {
            // Calls BKeyword.GetList with the given list, asking only for the ID and Word columns.
            // It returns the IDs of the rows that come back, in the order returned, or null if an
            // exception is caught.
            try
            {
                SqlColumn[] aSqlColumns = new SqlColumn[]{
                     new SqlColumn(){ColumnName=JW_Keyword.ID,TableName=JW_Keyword.TableName},
                     new SqlColumn(){ColumnName=JW_Keyword.Word,TableName=JW_Keyword.TableName}

                };
                List<MKeyword> lstKeyWord = EditorDB.BKeyword.GetList(aDbkey, UUIDList, aSqlColumns);
                List<long> KeyOrdIDArray = new List<long>();
                foreach (var Keyo in lstKeyWord)
                {
                    KeyOrdIDArray.Add(Keyo.ID);
                }
                return KeyOrdIDArray;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("GetIDByUUID", ex);
                return null;
            }
        }
        /// <summary>
        /// 清除保存数据的集合
        /// </summary>
        public static void ClearDictionary()
        {
            // Clears all three dictionaries one after another.
            IDResultRankDit.Clear();
            IDResultErrorDit.Clear();
            IDResultPriceDit.Clear();
        }
    }
}
