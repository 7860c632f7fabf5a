/*
 * Runs keyword edits over many keywords in parallel inside one database transaction: it adds or
 * clears error entries in each keyword's LocalStatus JSON, reprices keywords from a discount
 * ratio, writes rank and price query results, and copies a keyword into many groups. The first
 * three methods work the same way. Each opens a DBHelper for the command's key and begins a
 * transaction. It then splits the id list with TaskSplitHelper and runs a lambda per chunk through
 * Parallel.ForEach; the lambda builds its commands on the shared connection and updates rows one
 * by one. Workers share a success flag, a progress counter reported through aComm.ReportValue, and
 * aComm.IsCancel, and any worker exception clears the flag. Once all chunks end, the transaction
 * is rolled back on cancel or failure and committed otherwise, and the writer is released in every
 * case, while CopyKeywordToGroup instead works on a DBHelper owned by its caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Common;
using System.Collections.Concurrent;

using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL;
using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Editor.BLL.CheckRank;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        #region 输入标签时报错
        /// <summary>
        /// 为某些标签增加报错信息
        /// </summary>
        /// <param name="taskUuid">关键词Uuid</param>
        public bool InputError(Domain.Common.TaskCommand aComm, List<long> taskUuid, string validColumn, LocalStatusModel errorModel, string aData)
        {
            // Sets or clears the LocalStatus entry for validColumn on each keyword in taskUuid,
            // stamps VisitUrl with aData, and returns true when no chunk threw. A cancel with no
            // failure also returns true, but the rollback leaves nothing written. The outer catch
            // handles failures outside the workers, such as creating the helper, beginning the
            // transaction or committing.
            try
            {
                // One helper, and so one connection and one transaction, serves every parallel
                // chunk; the finally below releases its writer whatever happens.
                DBHelper _DBHelper = new DBHelper(aComm.Key);
                try
                {
                    // Shared failure flag: any worker that throws sets it false, and the other
                    // workers stop at their next check.
                    var _TaskResult = true;
                    //开始事务
                    _DBHelper.BeginTransaction();

                    //查询所有的内页
                    var _SelectColumns = new SqlColumn[]
                    { 
                        new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.LocalStatus, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.Price, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.Repeat, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.Price, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.Quality, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.MobileQuality, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.MatchType, TableName = JW_Keyword.TableName }
                    };
                    //修改的数据列
                    var _UpdateColumns = new string[] 
                    { 
                        JW_Keyword.LocalStatus,
                        JW_Keyword.VisitUrl, 
                        JW_Keyword.Tag,
                        JW_Keyword.LastUpdateTime,
                    };
                    // Counts keywords processed across all workers; each row read adds one, so
                    // reported progress runs up to taskUuid.Count.
                    var _TaskCurrentCount = 0;//当前任务个数
                    var _TaskTotalCount = taskUuid.Count;//任务总数
                    // Collects the groups whose keywords changed; it is committed only on the
                    // success path, just before the database transaction.
                    var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
                    // Taken once so every row in this run gets the same LastUpdateTime.
                    var _UpdateTime = DateTime.Now;
                    // Handles one chunk of keyword UUIDs on a pool thread, so everything it
                    // touches outside itself is shared with the other chunks.
                    Action<List<long>> action = (e) =>
                    {
                        try
                        {
                            // Chunks that start after a failure or a cancel skip their work
                            // entirely.
                            if (!_TaskResult)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            // Selects only this chunk's keywords by UUID.
                            var _Where = new List<SqlWhere>();
                            var _Where1 = BKeyword.keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, e);
                            _Where.Add(_Where1);
                            var _Command = keywordDal.GetSelectCommand(_DBHelper.Conn, _Where, null, null, _SelectColumns);
                            // The update and tag commands are built with a placeholder UUID of 0
                            // and rebound to each row's UUID before they run.
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                            var _TagCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                            //查看数据值
                            using (var _Reader = keywordDal.ExecuteReader(_Command))
                            {
                                if (_Reader != null)
                                {
                                    while (_Reader.Read())
                                    {
                                        if (!_TaskResult)
                                        {
                                            break;
                                        }
                                        // Cancel is also checked per row, so a long chunk stops
                                        // early; rows already written are undone by the rollback
                                        // after the loop.
                                        if (aComm.IsCancel)
                                        {
                                            break;
                                        }
                                        var _Data = new MKeyword();
                                        // Fills _Data only from the selected columns, and the
                                        // update below writes only _UpdateColumns.
                                        ReaderToModel(_Reader, _Data, _SelectColumns);
                                        //增加错误
                                        var _Errors = JsonHelper.Deserialize<List<LocalStatusModel>>(_Data.LocalStatus);
                                        // With an error model, any entry for validColumn is
                                        // replaced by it; without one, entries for validColumn are
                                        // only removed. For example, entries for columns A and B
                                        // with validColumn B become A plus the new entry, or just
                                        // A when errorModel is null.
                                        if (errorModel != null)
                                        {
                                            if (_Errors == null)
                                            {
                                                _Errors = new List<LocalStatusModel>();
                                            }
                                            else
                                            {
                                                //把指定删除
                                                _Errors.RemoveAll(x => x.ColumnName == validColumn);
                                            }
                                            _Errors.Add(errorModel);
                                        }
                                        else
                                        {
                                            if (_Errors != null)
                                            {
                                                _Errors.RemoveAll(x => x.ColumnName == validColumn);
                                            }
                                        }
                                        // A null or emptied list is stored as an empty string, not
                                        // as an empty JSON array.
                                        if (_Errors == null || _Errors.Count == 0)
                                        {
                                            _Data.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _Data.LocalStatus = JsonHelper.SerializeObject(_Errors);
                                        }
                                        //标签状态
                                        if (_Data.Tag == ETagType.Default)
                                        {
                                            // Marks a keyword still at Default as changed; other
                                            // tag values are left as they are.
                                            _Data.Tag = ETagType.Update;
                                        }
                                        //来源网址
                                        _Data.VisitUrl = aData;
                                        //本地最后修改时间
                                        _Data.LastUpdateTime = _UpdateTime;
                                        //提交更新事务
                                        keywordDal.SetParameter(_UpdateCommand, JW_Keyword.UUID, _Data.UUID);
                                        // Binds the update columns from the model after the UUID
                                        // that selects the row.
                                        keywordDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                        keywordDal.ExecuteNonQuery(_UpdateCommand);
                                        //设置标签状态
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            // Runs only when EditorConfig.IgnoreTagCheck is 0; the
                                            // default-tag command is rebound to this row's UUID
                                            // and runs in the same transaction.
                                            keywordDal.SetParameter(_TagCommand, JW_Keyword.UUID, _Data.UUID);
                                            keywordDal.ExecuteNonQuery(_TagCommand);
                                        }
                                        //改变树节点状态
                                        _TreeStatus.Add(EDataType.Group, _Data.GroupUUID);
                                        // MyTools.CountIncrement takes the shared counter by
                                        // reference, and the new value is passed on as progress.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                           
                        }
                        catch(Exception ex)
                        {
                            // Exceptions stop here instead of ending Parallel.ForEach; the flag
                            // carries the failure to the commit decision.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    };
                    // Blocks until every chunk has finished, so the commit or rollback below sees
                    // the final flag.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(taskUuid, EditorConfig.TaskCount), action);
                    // A cancel rolls back even when no worker failed, so a partly processed run
                    // leaves no changes.
                    if (aComm.IsCancel)
                    {
                        _DBHelper.Rollback();
                    }
                    else
                    {
                        if (!_TaskResult)
                        {
                            _DBHelper.Rollback();
                        }
                        else
                        {
                            // Tree status is committed before the database; if the database commit
                            // throws, the outer catch reports the error and returns false.
                            _TreeStatus.Commit();
                            _DBHelper.Commit();
                        }
                    }
                    return _TaskResult;
                }
                finally
                {
                    _DBHelper.ReleaseWriter();
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Passes the failure message to the command before returning false.
                aComm.Complate(null, null, ex.Message);
                return false;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 折扣率逻辑
        /// </summary>
        /// <param name="taskUuid">关键词Uuid</param>
        public bool DiscountLogic(Domain.Common.TaskCommand aComm, List<long> taskUuid)
        {
            // For each keyword in taskUuid, recomputes Price from MobileLowestPrice and the
            // PPriceRatio column, and clears any LocalStatus entry for Price. Returns true when no
            // chunk threw, with the same cancel and rollback rules as InputError.
            try
            {
                DBHelper _DBHelper = new DBHelper(aComm.Key);
                try
                {
                    var _TaskResult = true;
                    //开始事务
                    _DBHelper.BeginTransaction();

                    //查询所有的内页
                    var _SelectColumns = new SqlColumn[]
                    { 
                        new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.LocalStatus, TableName = JW_Keyword.TableName },  
                        new SqlColumn { ColumnName = JW_Keyword.Price, TableName = JW_Keyword.TableName }, 
                        new SqlColumn { ColumnName = JW_Keyword.Repeat, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.MobileLowestPrice, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.Quality, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.MobileQuality, TableName = JW_Keyword.TableName },
                        new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName },//本地最后修改时间
                        new SqlColumn { ColumnName = DBName.FN_PPriceRatio }
                    };
                    //修改的数据列
                    var _UpdateColumns = new string[] 
                    { 
                        JW_Keyword.LocalStatus,
                        JW_Keyword.Tag,
                        JW_Keyword.LastUpdateTime,
                        JW_Keyword.Price,
                        JW_Keyword.PCLeftPrice,
                        JW_Keyword.PCLeftThreePrice,
                        JW_Keyword.PCLowestPrice
                    };
                    // Counts every row read, including rows skipped for a zero ratio, so progress
                    // still reaches the total.
                    var _TaskCurrentCount = 0;//当前任务个数
                    var _TaskTotalCount = taskUuid.Count;//任务总数
                    var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
                    // One timestamp shared by every row updated in this run.
                    var _UpdateTime = DateTime.Now;
                    // Handles one chunk of keyword UUIDs on a pool thread, sharing the flag,
                    // counter and tree status with the other chunks.
                    Action<List<long>> action = (e) =>
                    {
                        try
                        {
                            if (!_TaskResult)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            var _Where = new List<SqlWhere>();
                            var _Where1 = BKeyword.keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, e);
                            _Where.Add(_Where1);
                            // The select adds the PPriceRatio column, which is read by name
                            // further down instead of through ReaderToModel.
                            var _Command = keywordDal.GetSelectCommand(_DBHelper.Conn, _Where, null, null, _SelectColumns);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                            var _TagCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                           
                            //查看数据值
                            using (var _Reader = keywordDal.ExecuteReader(_Command))
                            {
                                if (_Reader != null)
                                {
                                    while (_Reader.Read())
                                    {
                                        if (!_TaskResult)
                                        {
                                            break;
                                        }
                                        if (aComm.IsCancel)
                                        {
                                            break;
                                        }
                                        var _Data = new MKeyword();
                                        ReaderToModel(_Reader, _Data, _SelectColumns);

                                        //折扣率数据处理
                                        //折扣率转换
                                        object pPriceRatio = _Reader[DBName.FN_PPriceRatio];
                                        // A NULL ratio leaves PPriceRatio at the model's default,
                                        // and the row is then skipped by the zero check that
                                        // follows.
                                        if (pPriceRatio != DBNull.Value)
                                        {
                                            _Data.PPriceRatio = MyConvert.ToDouble(pPriceRatio);
                                        }
                                        //价格
                                        if (_Data.PPriceRatio != 0)
                                        {
                                            //移动端推荐报价
                                            var _Price = _Data.MobileLowestPrice / (_Data.PPriceRatio / 100);
                                            //逻辑处理
                                            var _Errors = JsonHelper.Deserialize<List<LocalStatusModel>>(_Data.LocalStatus);
                                            // Price is MobileLowestPrice divided by the ratio
                                            // taken as a fraction: a lowest price of 2 with a
                                            // ratio of 80 gives 2 / 0.8 = 2.5. Rows whose ratio is
                                            // 0 skip this whole block, which also avoids dividing
                                            // by zero, and stay unchanged. Only the entry for the
                                            // Price column is dropped here; entries for other
                                            // columns stay.
                                            if (_Errors != null)
                                            {
                                                _Errors.RemoveAll(delegate(LocalStatusModel s)
                                                {
                                                    return s.ColumnName == JW_Keyword.Price;
                                                });
                                            }
                                            if (_Errors == null || _Errors.Count == 0)
                                            {
                                                // An emptied list is stored as an empty string.
                                                _Data.LocalStatus = "";
                                            }
                                            else
                                            {
                                                _Data.LocalStatus = JsonHelper.SerializeObject(_Errors);
                                            }
                                            //标签状态
                                            if (_Data.Tag == ETagType.Default)
                                            {
                                                // Marks a keyword still at Default as changed.
                                                _Data.Tag = ETagType.Update;
                                            }
                                            _Data.Price = _Price;
                                            _Data.LastUpdateTime = _UpdateTime;
                                            //提交更新事务
                                            keywordDal.SetParameter(_UpdateCommand, JW_Keyword.UUID, _Data.UUID);
                                            keywordDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                            // The row update and the default-tag command run in
                                            // the shared transaction, as in InputError.
                                            keywordDal.ExecuteNonQuery(_UpdateCommand);
                                            //设置标签状态
                                            if (EditorConfig.IgnoreTagCheck == 0)
                                            {
                                                keywordDal.SetParameter(_TagCommand, JW_Keyword.UUID, _Data.UUID);
                                                keywordDal.ExecuteNonQuery(_TagCommand);
                                            }
                                            //改变树节点状态
                                            _TreeStatus.Add(EDataType.Group, _Data.GroupUUID);
                                        }
                                        // Progress advances for every row read, whether or not it
                                        // was repriced.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    };
                    // Blocks until all chunks finish before the commit decision.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(taskUuid, EditorConfig.TaskCount), action);
                    // Cancel or any worker failure rolls back every row repriced in this run.
                    if (aComm.IsCancel)
                    {
                        _DBHelper.Rollback();
                    }
                    else
                    {
                        if (!_TaskResult)
                        {
                            _DBHelper.Rollback();
                        }
                        else
                        {
                            _TreeStatus.Commit();
                            _DBHelper.Commit();
                        }
                    }
                    return _TaskResult;
                }
                finally
                {
                    _DBHelper.ReleaseWriter();
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                aComm.Complate(null, null, ex.Message);
                return false;
            }
        }
        #endregion

        #region 查排名
        /// <summary>
        /// Writes the results in aValue, keyed by keyword ID, into each keyword in taskUuid.
        /// QueryRank sets the rank fields, QueryPrice sets the PC price fields, and QueryAll sets
        /// both. Rows are not read first; each update is built from a new MKeyword. Returns true
        /// when no chunk threw.
        /// </summary>
        public bool CheckRank(Domain.Common.TaskCommand aComm, EQueryType queryType, List<long> taskUuid, ConcurrentDictionary<long, QueryResult> aValue, DateTime _UpdateTime)
        {
            try
            {
                DBHelper _DBHelper = new DBHelper(aComm.Key);
                try
                {
                    var _TaskResult = true;
                    //开始事务
                    _DBHelper.BeginTransaction();
                    //修改的数据列
                    var _UpdateColumns = new string[] 
                    { 
                        JW_Keyword.RankMobile,
                        JW_Keyword.RankPC,
                        JW_Keyword.RankRegion,
                        JW_Keyword.RankTime,
                        JW_Keyword.LastUpdateTime,
                        JW_Keyword.PCLeftPrice,
                        JW_Keyword.PCLeftThreePrice,
                        JW_Keyword.PCLowestPrice
                    };
                    // One progress step per ID written.
                    var _TaskCurrentCount = 0;//当前任务个数
                    var _TaskTotalCount = taskUuid.Count;//任务总数
                    // Handles one chunk of keyword IDs; nothing is selected, each ID maps straight
                    // to one update.
                    Action<List<long>> action = (id) =>
                    {
                        try
                        {
                            if (!_TaskResult)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }
                            List<SqlWhere> _Where = new List<SqlWhere>();
                            // The command is built again for each row, by the keyword's ID.
                            var _Where1 = Factory.DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, 0L);
                            _Where.Add(_Where1);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, _Where, _UpdateColumns);
                            var _TagCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                            if (!_TaskResult)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }
                            // Each ID gets its own update. Every column in the update list is
                            // written whatever queryType is, so fields the query type does not
                            // fill are written as null or as a new MKeyword's defaults.
                            foreach (var _ID in id)
                            {
                                var _Data = new MKeyword();
                                // 排名为文字（如“左3”），存入排名列（MKeyword 的排名为数字，不经模型）
                                string _RankMobile = null, _RankPC = null;
                                //ID
                                _Data.ID = _ID;
                                //排名
                                if (queryType == EQueryType.QueryAll || queryType == EQueryType.QueryRank)
                                {
                                    // A missing ID throws KeyNotFoundException here, which the
                                    // catch turns into a failed run; the price branch below checks
                                    // ContainsKey instead.
                                    var _QueryResult = aValue[_Data.ID];
                                    _RankMobile = _QueryResult.ResultMobile;
                                    _RankPC = _QueryResult.ResultPC;
                                    // A failed mobile or PC query writes NULL into that rank
                                    // column instead of the result text.
                                    if (!aValue[_Data.ID].MoStatus)
                                    {
                                        _RankMobile = null;
                                    }
                                    if (!aValue[_Data.ID].PCStatus)
                                    {
                                        _RankPC = null;
                                    }
                                    // RankTime is the current time of each row, while
                                    // LastUpdateTime uses the _UpdateTime passed in by the caller.
                                    _Data.RankRegion = aValue[_Data.ID].RankRegion;
                                    //最后查排名时间
                                    _Data.RankTime = DateTime.Now;
                                }
                                //价格
                                if (queryType == EQueryType.QueryAll || queryType == EQueryType.QueryPrice)
                                {
                                    // An ID absent from aValue keeps the model's default prices.
                                    if (aValue.ContainsKey(_Data.ID))
                                    {
                                        var _Rank = aValue[_Data.ID];
                                        //PC价格
                                        if (_Rank.PriceStatus)
                                        {
                                            // Value throws when a price is null, and the catch
                                            // below turns that into a failed run.
                                            _Data.PCLeftPrice = _Rank.MQueryPrice.PCLeftPrice.Value;
                                            _Data.PCLeftThreePrice = _Rank.MQueryPrice.PCLeftThreePrice.Value;
                                            _Data.PCLowestPrice = _Rank.MQueryPrice.PCLowestPrice.Value;
                                        }
                                        else
                                        {
                                            // A failed price query writes zeros to all three PC
                                            // price columns.
                                            _Data.PCLeftPrice = 0;
                                            _Data.PCLeftThreePrice = 0;
                                            _Data.PCLowestPrice = 0;
                                        }
                                    }
                                }
                                //本地最后修改时间
                                _Data.LastUpdateTime = _UpdateTime;
                                //提交更新事务
                                _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.ID, _Data.ID) }, _UpdateColumns);
                                // The rank texts are bound directly as strings, and the Except
                                // below leaves those two columns out of the model binding so they
                                // are not set again from _Data.
                                keywordDal.SetParameter(_UpdateCommand, JW_Keyword.RankMobile, _RankMobile);
                                keywordDal.SetParameter(_UpdateCommand, JW_Keyword.RankPC, _RankPC);
                                keywordDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns.Except(new[] { JW_Keyword.RankMobile, JW_Keyword.RankPC }).ToArray());
                                keywordDal.ExecuteNonQuery(_UpdateCommand);
                                // The shared counter advances once per ID and is passed on as
                                // progress.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    };
                    // Blocks until all chunks finish before the commit decision.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(taskUuid, EditorConfig.TaskCount), action);
                    if (aComm.IsCancel)
                    {
                        _DBHelper.Rollback();
                    }
                    else
                    {
                        if (!_TaskResult)
                        {
                            _DBHelper.Rollback();
                        }
                        else
                        {
                            // No tree status is tracked here, so only the database transaction is
                            // committed.
                            _DBHelper.Commit();
                        }
                    }
                    return _TaskResult;
                }
                finally
                {
                    // Releases the writer after commit or rollback, and also when either of them
                    // throws.
                    _DBHelper.ReleaseWriter();
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                aComm.Complate(null, null, ex.Message);
                return false;
            }
        }
        #endregion

        #region 复制关键词到组

        /// <summary>
        /// 添加到指定的组
        /// </summary>
        public List<long> CopyKeywordToGroup(Domain.Common.TaskCommand aComm, List<string> aWords, MKeyword aData, DBKey aKey, ConcurrentDictionary<long, long> _ParentDic, DBHelper _DBHelper)
        {
            // Inserts one copy of aData into each new group in _ParentDic, which maps a source
            // group UUID to its new group UUID. It runs on the caller's _DBHelper and does not
            // begin, commit or release its transaction. The list collects the UUIDs of the
            // inserted copies.
            var _Newids = new List<long>();
            //查询所有的父组
            var _ParentSelectColumns = BGroup.GroupColumns(JW_Group.UUID, JW_Group.PlanUUID);
            // One insert per mapped group, so progress runs up to _ParentDic.Count.
            var _TaskTotalCount = _ParentDic.Count;
            // Shared failure flag. It is not returned, so a failure shows only in the log and as a
            // shorter result list.
            var _TaskResult = true;
            var _TaskCurrentCount = 0;
            // Handles one chunk of source group UUIDs on a pool thread.
            Action<List<long>> action1 = (taskUuid) =>
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }
                    // Selects the source groups in this chunk; each row supplies its UUID and
                    // PlanUUID.
                    var _Where1 = Factory.DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                    var _Where = new List<SqlWhere>();
                    _Where.Add(_Where1);

                    //初始化任务
                    var _InsertComm = keywordDal.GetInsertCommand(_DBHelper.Conn);
                    // ReadRows calls the lambda once for each group row read.
                    BGroup.ReadRows(Factory.DalFactory.EditorDB.Group, _DBHelper.Conn, _Where, _Reader =>
                    {
                        if (!_TaskResult)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }
                        //查看数据值
                        var _ParentID = MyConvert.ToLong(_Reader[JW_Group.UUID]);
                        var _ParentPath = _Reader[JW_Group.PlanUUID].ToString();
                        // Keys come from the chunk, so this lookup finds the new group for the
                        // source group.
                        var _NewID = _ParentDic[_ParentID];
                        //执行任务
                        aData.GroupUUID = _NewID;
                        // Every copy gets a new UUID from GuidFactory for aKey; aData itself is
                        // reused and overwritten for each insert.
                        aData.UUID = GuidFactory.GetGuid(aKey);
                        // The copy's plan is the group's plan.
                        aData.PlanUUID = MyConvert.ToLong(_ParentPath);
                        // Picks a random word from aWords for each copy. An empty aWords makes
                        // Next return 0, and indexing an empty list then throws, which fails the
                        // chunk.
                        aData.Word = aWords[Random.Shared.Next(0, aWords.Count)];
                        keywordDal.SetParameter(_InsertComm, aData);
                        keywordDal.ExecuteNonQuery(_InsertComm);
                        // List<T> does not support concurrent writes, so adds from the parallel
                        // readers are serialized.
                        lock (_Newids)
                        {
                            _Newids.Add(aData.UUID);
                        }

                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }, _ParentSelectColumns);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            };
            // Splits the source group UUIDs into chunks as the other methods do. It returns after
            // all chunks end, with the UUIDs inserted up to any failure or cancel.
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(_ParentDic.Keys.ToList(), EditorConfig.TaskCount), action1);
            return _Newids;
        }
        #endregion
    }
}
