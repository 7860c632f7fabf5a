/*
 * Fetches price and creation-time details for keywords from the 360 keyword API, and defines a
 * per-keyword result holder for rank and price checks. CheckPriceTask loads the database IDs of
 * the requested keyword UUIDs and passes them to RequestPrice. RequestPrice has GetPriceDit split
 * the IDs into numbered batches of five, then calls the API for up to four batches at once. Each
 * API response is stored in the shared static ResultPriceDit, not returned. The task command is
 * checked for cancellation before the database read and again at the start of each batch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Editor.BLL.CheckRank;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.KeywordResponse;

namespace Editor.BLL.CheckRank
{
    /// <summary>
    /// 获取关键词的价格状态，创建时间
    /// </summary>
    public class QueryPrice
    {
        /// <summary>
        /// Shared by all callers and written concurrently from the parallel batches; each API
        /// result object is the key and the returned info is the value. TryAdd leaves an existing
        /// entry in place if an equal key is already present.
        /// </summary>
        public static ConcurrentDictionary<APIResult, GetInfoByIdListType> ResultPriceDit = new ConcurrentDictionary<APIResult, GetInfoByIdListType>();

        /// <summary>
        /// 获取查询价格任务
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CheckPriceTask(TaskCommand aComm, DBKey adBkey, List<long> awordUuIdDit, EQueryType aQuery)
        {
            try
            {
                // Only UUID and ID are requested from the keyword table, because only the IDs are
                // needed to build the API request.
                SqlColumn[] cols = {
                                        new SqlColumn(){ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                                       new SqlColumn(){ColumnName = JW_Keyword.ID, TableName = JW_Keyword.TableName }
                                   };
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Rows are looked up by the given keyword UUIDs; the API call later uses the
                // database IDs, not the UUIDs.
                var mkdit = Editor.BLL.EditorDB.BKeyword.GetList(adBkey, awordUuIdDit, cols);

                List<long> ids = new List<long>();
                foreach (var m in mkdit)
                {
                    ids.Add(m.ID);
                }
                // The row count becomes the progress total that RequestPrice reports against when
                // doing an ID search.
                var qry = mkdit.Count;
                return RequestPrice(aComm, adBkey, ids, aQuery, qry);
            }
            catch (Exception e)
            {
                // Any failure, including a cancelled or failed database read, is logged and
                // reported to the caller as false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("【QueryPrice】error", e);
                return false;
            }
        }

        /// <summary>
        /// 向接口请求数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool RequestPrice(TaskCommand aComm, DBKey adBkey, List<long> aIds, EQueryType aQuery, int aQuerySum = 0)
        {
            try
            {
                Dictionary<int, List<long>> keyDicIds = new Dictionary<int, List<long>>();
                // A null result means batching threw, for example because aIds was null. An empty
                // list gives an empty dictionary, so no API call is made and the method still
                // returns true.
                keyDicIds = GetPriceDit(aIds);
                if (keyDicIds == null)
                {
                    return false;
                }

                ParallelOptions po = new ParallelOptions();
                int qMax = 4;
                po.MaxDegreeOfParallelism = qMax;
                // At most four batches run at once. An exception inside a batch reaches the catch
                // below wrapped in an AggregateException.
                Parallel.ForEach(keyDicIds, po, keyIDList =>
               {
                   // Cancellation only skips batches that have not started yet; batches already
                   // calling the API run to completion.
                   if (aComm.IsCancel)
                   {
                       return;
                   }
                   var list = keyIDList.Value;
                   GetInfoByIdListType result = null;
                   // A new service with the auth header for adBkey.Key is created for every batch.
                   var apiResult = new Pro.QH360API.Services.KeywordService(Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(adBkey.Key)).getInfoByIdList(list, out result);
                   ResultPriceDit.TryAdd(apiResult, result);

                   // Progress is only reported for ID searches; it shows this batch's size against
                   // the total passed in as aQuerySum.
                   if (aQuery == EQueryType.IDSearch)
                   {
                       aComm.ReportValue(keyIDList.Value.Count, aQuerySum, null);
                       aComm.ReportMessage(keyIDList.Value.Count + @"/共 " + (aQuerySum - 1));
                   }
               }
                 );
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("【QueryPrice】QueryPrice error", e);
                return false;
            }
        }

        /// <summary>
        /// 对查询集合进行封装
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Dictionary<int, List<long>> GetPriceDit(List<long> c)
        {
            try
            {
                Dictionary<int, List<long>> pricedic = new Dictionary<int, List<long>>();
                List<long> queryPricelist = new List<long>();

                // Batch keys start at 1 and each batch holds up to rcl = 5 IDs. For 12 IDs: keys 1
                // and 2 hold five IDs each, and key 3 holds the last two.
                int j = 1; int rcl = 5; int i = 0;
                foreach (long item in c)
                {
                    i++;
                    queryPricelist.Add(item);
                    // When a batch fills up, it is stored under key j, and a fresh list is started
                    // for the next key.
                    if (i >= rcl)
                    {
                        pricedic[j] = new List<long>();
                        pricedic[j] = queryPricelist;
                        queryPricelist = new List<long>();
                        i = 0;
                        j++;
                    }
                }
                // Stores the last, partly filled batch; for an exact multiple of five this list is
                // empty, so no empty batch is added.
                if (queryPricelist.Count > 0)
                {
                    pricedic[j] = new List<long>();
                    pricedic[j] = queryPricelist;
                }
                return pricedic;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("【QueryPrice】queryResult error", e);
                return null;
            }
        }
    }

    /// <summary>
    /// 查询关键词排名并组合一级数据接口
    /// </summary>
    public class QueryResult
    {
        public string ResultMobile { get; set; }

        public string ResultPC { get; set; }

        public bool MoStatus { get; set; }

        public bool PCStatus { get; set; }

        public long UUID { get; set; }

        public long KeyWordid { get; set; }

        public string RankRegion { get; set; }

        public MQueryPrice MQueryPrice { get; set; }

        public bool PriceStatus { get; set; }

        public string PriceErrormsg { get; set; }

        public string PCErrormsg { get; set; }

        public string MoErrormsg { get; set; }

        /// <summary>
        /// MQueryPrice is never null after construction, and the price status is true until a check
        /// sets it otherwise.
        /// </summary>
        public QueryResult()
        {
            MQueryPrice = new MQueryPrice();
            PriceStatus = true;
        }
    }
}
