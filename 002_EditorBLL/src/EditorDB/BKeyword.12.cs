using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
            try
            {
                using (var _DBHelper = FactoryTransaction.CreateSqlTransaction(TransactionForm.CreateTransaction))
                {
                    var _TaskResult = true;
                    //开始事务
                    _DBHelper.BeginTransaction();

                    //查询所有的内页
                    var _SelectColumns = new SqlColumn[]
                    { 
                        SqlColumn.UUID, 
                        SqlColumn.GroupUUID, 
                        SqlColumn.LocalStatus, 
                        SqlColumn.RImpression, 
                        SqlColumn.RClick, 
                        SqlColumn.RCtr, 
                        SqlColumn.Price, 
                        SqlColumn.RCpc, 
                        SqlColumn.RCost,
                        SqlColumn.Repeat,
                        SqlColumn.Tag,
                        SqlColumn.Price,
                        SqlColumn.Quality,
                        SqlColumn.MobileQuality,
                        SqlColumn.LastUpdateTime,
                        SqlColumn.MatchType
                    };
                    //修改的数据列
                    var _UpdateColumns = new string[] 
                    { 
                        SqlColumn.LocalStatus.ToString(),
                        SqlColumn.VisitUrl.ToString(), 
                        SqlColumn.Tag.ToString(),
                        SqlColumn.VisitStatus.ToString(),
                        SqlColumn.LastUpdateTime.ToString(),
                        SqlColumn.TagStatus.ToString()
                    };
                    var _TaskCurrentCount = 0;//当前任务个数
                    var _TaskTotalCount = taskUuid.Count;//任务总数
                    var _TreeStatus = _DBHelper.CreateTreeEditStatus();
                    var _UpdateTime = DateTime.Now;
                    // Join hands this action batches of IDs, possibly in parallel, so _TaskResult
                    // and the progress count are shared across threads; progress goes through
                    // CountIncrement so concurrent increments are not lost.
                    Action<List<long>> action = (e) =>
                    {
                        try
                        {
                            // Once any batch has failed or the user cancels, the remaining batches
                            // do nothing, since the transaction will be rolled back anyway.
                            if (!_TaskResult)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            var _Where = new List<SqlWhere>();
                            var _Where1 = BKeyword.keywordDal.GetWhereContain(ESqlConnectionSign.Begin, SqlColumn.UUID.ToString(), e);
                            _Where.Add(_Where1);
                            var _Command = keywordDal.GetSelectCommand(_DBHelper.Conn, _Where, null, null, _SelectColumns);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            // Commands are built per batch, so each parallel batch reuses its own
                            // parameter set and never shares one with another batch.
                            var _TagCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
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
                                        //增加错误
                                        var _Errors = JsonHelper.Deserialize<List<LocalStatusModel>>(_Data.LocalStatus);
                                        // A non-null errorModel replaces any earlier error for
                                        // validColumn, so each column has at most one entry; a
                                        // null errorModel only clears that column's error.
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
                                        // An empty error list is stored as an empty string rather
                                        // than "[]".
                                        if (_Errors == null || _Errors.Count == 0)
                                        {
                                            _Data.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _Data.LocalStatus = JsonHelper.SerializeObject(_Errors);
                                        }
                                        //标签状态
                                        if (_Data.Tag == ETagType.NoHit)
                                        {
                                            _Data.Tag = ETagType.Wrong;
                                        }
                                        //来源网址
                                        _Data.VisitUrl = aData;
                                        //本地最后修改时间
                                        _Data.LastUpdateTime = _UpdateTime;
                                        //提交更新事务
                                        keywordDal.SetParameter(_UpdateCommand, SqlColumn.UUID.ToString(), _Data.UUID);
                                        keywordDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                        keywordDal.ExecuteNonQuery(_UpdateCommand);
                                        //设置标签状态
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            keywordDal.SetParameter(_TagCommand, SqlColumn.UUID.ToString(), _Data.UUID);
                                            keywordDal.ExecuteNonQuery(_TagCommand);
                                        }
                                        //改变树节点状态
                                        _TreeStatus.Add(EDataType.Group, _Data.GroupUUID);
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                           
                        }
                        catch(Exception ex)
                        {
                            ServiceLocator.M4k2brbAo().Print.Error(ex);
                            // An error in one batch does not throw out of Join; it only sets the
                            // flag, and the rollback below undoes every batch.
                            _TaskResult = false;
                        }
                    };
                    _DBHelper.Join(taskUuid, action);
                    // Cancel wins over success: a cancelled run is always rolled back, even when
                    // every batch finished.
                    if (aComm.IsCancel)
                    {
                        _DBHelper.RollBack();
                    }
                    else
                    {
                        if (!_TaskResult)
                        {
                            _DBHelper.RollBack();
                        }
                        else
                        {
                            // Tree marks are committed before the data so both are applied only on
                            // full success.
                            _TreeStatus.Commit();
                            _DBHelper.Commit();
                        }
                    }
                    return _TaskResult;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.M4k2brbAo().Print.Error(ex);
                // Errors raised outside the batches, such as opening the transaction, are reported
                // to the task and return false.
                aComm.InvokeError(ex.Message);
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
            try
            {
                using (var _DBHelper = FactoryTransaction.CreateSqlTransaction(TransactionForm.CreateTransaction))
                {
                    var _TaskResult = true;
                    //开始事务
                    _DBHelper.BeginTransaction();

                    //查询所有的内页
                    var _SelectColumns = new SqlColumn[]
                    { 
                        SqlColumn.UUID, 
                        SqlColumn.GroupUUID, 
                        SqlColumn.LocalStatus,  
                        SqlColumn.RImpression, 
                        SqlColumn.RClick, 
                        SqlColumn.RCtr, 
                        SqlColumn.Price, 
                        SqlColumn.RCpc, 
                        SqlColumn.RCost,
                        SqlColumn.Repeat,
                        SqlColumn.Tag,
                        SqlColumn.Price,
                        SqlColumn.Quality,
                        SqlColumn.MobileQuality,
                        SqlColumn.LastUpdateTime,//本地最后修改时间
                        SqlExt.PPriceRatio
                    };
                    //修改的数据列
                    var _UpdateColumns = new string[] 
                    { 
                        SqlColumn.LocalStatus.ToString(),
                        SqlColumn.Tag.ToString(),
                        SqlColumn.LastUpdateTime.ToString(),
                        SqlColumn.Price.ToString(),
                        SqlColumn.TagStatus.ToString(),
                        SqlColumn.PCLeftPrice.ToString(),
                        SqlColumn.PCLeftThreePrice.ToString(),
                        SqlColumn.PCLowestPrice.ToString()
                    };
                    var _TaskCurrentCount = 0;//当前任务个数
                    var _TaskTotalCount = taskUuid.Count;//任务总数
                    var _TreeStatus = _DBHelper.CreateTreeEditStatus();
                    var _UpdateTime = DateTime.Now;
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
                            var _Where1 = BKeyword.keywordDal.GetWhereContain(ESqlConnectionSign.Begin, SqlColumn.UUID.ToString(), e);
                            _Where.Add(_Where1);
                            var _Command = keywordDal.GetSelectCommand(_DBHelper.Conn, _Where, null, null, _SelectColumns);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            var _TagCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                           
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
                                        object pPriceRatio = _Reader[SqlExt.PPriceRatio];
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
                                            if (_Errors != null)
                                            {
                                                // Only the Price error is dropped, since the price
                                                // is about to be replaced; errors on other columns
                                                // stay.
                                                _Errors.RemoveAll(delegate(LocalStatusModel s)
                                                {
                                                    return s.ColumnName == SqlColumn.Price.ToString();
                                                });
                                            }
                                            if (_Errors == null || _Errors.Count == 0)
                                            {
                                                _Data.LocalStatus = "";
                                            }
                                            else
                                            {
                                                _Data.LocalStatus = JsonHelper.SerializeObject(_Errors);
                                            }
                                            //标签状态
                                            if (_Data.Tag == ETagType.NoHit)
                                            {
                                                _Data.Tag = ETagType.Wrong;
                                            }
                                            _Data.Price = _Price;
                                            _Data.LastUpdateTime = _UpdateTime;
                                            //提交更新事务
                                            keywordDal.SetParameter(_UpdateCommand, SqlColumn.UUID.ToString(), _Data.UUID);
                                            keywordDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                            keywordDal.ExecuteNonQuery(_UpdateCommand);
                                            //设置标签状态
                                            if (EditorConfig.IgnoreTagCheck == 0)
                                            {
                                                keywordDal.SetParameter(_TagCommand, SqlColumn.UUID.ToString(), _Data.UUID);
                                                keywordDal.ExecuteNonQuery(_TagCommand);
                                            }
                                            //改变树节点状态
                                            _TreeStatus.Add(EDataType.Group, _Data.GroupUUID);
                                        }
                                        // Rows skipped for a zero ratio are still counted, so
                                        // progress reaches the total.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.M4k2brbAo().Print.Error(ex);
                            _TaskResult = false;
                        }
                    };
                    _DBHelper.Join(taskUuid, action);
                    if (aComm.IsCancel)
                    {
                        _DBHelper.RollBack();
                    }
                    else
                    {
                        if (!_TaskResult)
                        {
                            _DBHelper.RollBack();
                        }
                        else
                        {
                            _TreeStatus.Commit();
                            _DBHelper.Commit();
                        }
                    }
                    return _TaskResult;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.M4k2brbAo().Print.Error(ex);
                aComm.InvokeError(ex.Message);
                return false;
            }
        }
        #endregion

        #region 查排名
        public bool CheckRank(Domain.Common.TaskCommand aComm, EQueryType queryType, List<long> taskUuid, ConcurrentDictionary<long, QueryResult> aValue, DateTime _UpdateTime)
        {
            try
            {
                using (var _DBHelper = FactoryTransaction.CreateSqlTransaction(TransactionForm.CreateTransaction))
                {
                    var _TaskResult = true;
                    //开始事务
                    _DBHelper.BeginTransaction();
                    //修改的数据列
                    var _UpdateColumns = new string[] 
                    { 
                        SqlColumn.RankMobile.ToString(),
                        SqlColumn.RankPC.ToString(),
                        SqlColumn.RankRegion.ToString(),
                        SqlColumn.RankTime.ToString(),
                        SqlColumn.LastUpdateTime.ToString(),
                        SqlColumn.VisitUrl.ToString(),
                        SqlColumn.VisitStatus.ToString(),
                        SqlColumn.PCLeftPrice.ToString(),
                        SqlColumn.PCLeftThreePrice.ToString(),
                        SqlColumn.PCLowestPrice.ToString()
                    };
                    var _TaskCurrentCount = 0;//当前任务个数
                    var _TaskTotalCount = taskUuid.Count;//任务总数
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
                            // The where value 0 is a placeholder; the UUID parameter is set per
                            // row before each execute.
                            var _Where1 = Factory.DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.Begin, SqlColumn.UUID.ToString(), 0L);
                            _Where.Add(_Where1);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, _Where, _UpdateColumns);
                            var _TagCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // This second check lets a batch stop if another failed or cancel came
                            // while commands were being built.
                            if (!_TaskResult)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }
                            foreach (var _ID in id)
                            {
                                var _Data = new MKeyword();
                                //ID
                                _Data.ID = _ID;
                                //排名
                                if (queryType == EQueryType.All || queryType == EQueryType.Rank)
                                {
                                    // The indexer throws KeyNotFoundException when an ID is
                                    // missing from aValue, which fails the whole batch and rolls
                                    // back the transaction; the price branch below checks
                                    // ContainsKey instead.
                                    var _QueryResult = aValue[_Data.ID];
                                    _Data.RankMobile = _QueryResult.ResultMobile;
                                    _Data.RankPC = _QueryResult.ResultPC;
                                    // A failed mobile or PC query stores null rather than the
                                    // returned value, so an old rank is cleared instead of kept.
                                    if (!aValue[_Data.ID].MoStatus)
                                    {
                                        _Data.RankMobile = null;
                                    }
                                    if (!aValue[_Data.ID].PCStatus)
                                    {
                                        _Data.RankPC = null;
                                    }
                                    _Data.RankRegion = aValue[_Data.ID].RankRegion;
                                    //最后查排名时间用的时间戳
                                    _Data.RankTime = MyTools.GetTimestamp(DateTime.Now);
                                }
                                //价格
                                if (queryType == EQueryType.All || queryType == EQueryType.Price)
                                {
                                    // Under Price, a keyword with no result keeps its PC price
                                    // fields at the model defaults; a failed price query writes
                                    // zeros explicitly.
                                    if (aValue.ContainsKey(_Data.ID))
                                    {
                                        var _Rank = aValue[_Data.ID];
                                        //PC价格
                                        if (_Rank.PriceStatus)
                                        {
                                            // The .Value reads assume the three prices are set
                                            // whenever PriceStatus is true; a null one throws and
                                            // fails the batch.
                                            _Data.PCLeftPrice = _Rank.MQueryPrice.PCLeftPrice.Value;
                                            _Data.PCLeftThreePrice = _Rank.MQueryPrice.PCLeftThreePrice.Value;
                                            _Data.PCLowestPrice = _Rank.MQueryPrice.PCLowestPrice.Value;
                                        }
                                        else
                                        {
                                            _Data.PCLeftPrice = 0;
                                            _Data.PCLeftThreePrice = 0;
                                            _Data.PCLowestPrice = 0;
                                        }
                                    }
                                }
                                //本地最后修改时间
                                _Data.LastUpdateTime = _UpdateTime;
                                //提交更新事务
                                keywordDal.SetParameter(_UpdateCommand, SqlColumn.UUID.ToString(), _Data.ID);
                                keywordDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                keywordDal.ExecuteNonQuery(_UpdateCommand);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.M4k2brbAo().Print.Error(ex);
                            _TaskResult = false;
                        }
                    };
                    _DBHelper.Join(taskUuid, action);
                    if (aComm.IsCancel)
                    {
                        _DBHelper.RollBack();
                    }
                    else
                    {
                        if (!_TaskResult)
                        {
                            _DBHelper.RollBack();
                        }
                        else
                        {
                            _DBHelper.Commit();
                        }
                    }
                    return _TaskResult;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.M4k2brbAo().Print.Error(ex);
                aComm.InvokeError(ex.Message);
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
            // Batches add to this list in parallel, so every Add is done under a lock on it.
            var _Newids = new List<long>();
            //查询所有的父组
            var _ParentSelectColumns = new SqlColumn[] { SqlColumn.UUID, SqlColumn.ParentPath };
            // Progress counts parent groups, one keyword is inserted per group read.
            var _TaskTotalCount = _ParentDic.Count;
            var _TaskResult = true;
            var _TaskCurrentCount = 0;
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
                    var _Where1 = Factory.DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.Begin, SqlColumn.UUID.ToString(), taskUuid);
                    var _Where = new List<SqlWhere>();
                    _Where.Add(_Where1);

                    //初始化任务
                    var _InsertComm = keywordDal.GetInsertCommand(_DBHelper.Conn);
                    // Returning false from the callback stops reading the batch once a batch
                    // failed or cancel is set.
                    BGroup.GetDataReader(_DBHelper.Conn, _Where, null, null, delegate(DbDataReader _Reader)
                    {
                        if (!_TaskResult)
                        {
                            return false;
                        }
                        if (aComm.IsCancel)
                        {
                            return false;
                        }
                        //查看数据值
                        var _ParentID = (long)_Reader[Editor.Domain.SQL.Enum.ESqlColumn.UUID.ToString()];
                        var _ParentPath = _Reader[Editor.Domain.SQL.Enum.ESqlColumn.ParentPath.ToString()].ToString();
                        // Maps the source group to its copy; every group read must be a key of
                        // _ParentDic, which holds since the batches come from its keys.
                        var _NewID = _ParentDic[_ParentID];
                        //执行任务
                        aData.GroupUUID = _NewID;
                        aData.UUID = keywordDal.CreateUuid();
                        // ParentPath of a copy is the parent's path with the new group ID
                        // appended, e.g. "1,5" with group 9 gives "1,5,9".
                        aData.ParentPath = _ParentPath + "," + _NewID;
                        // Each copy takes one of aWords at random; the upper bound passed is
                        // aWords.Count, and an empty list leaves no word to pick.
                        aData.AWords = aWords[MyTools.GetRandom(0, aWords.Count)];
                        keywordDal.SetParameter(_InsertComm, aData);
                        keywordDal.ExecuteNonQuery(_InsertComm);
                        lock (_Newids)
                        {
                            _Newids.Add(aData.UUID);
                        }

                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        return true;
                    }, _ParentSelectColumns);
                }
                catch (Exception ex)
                {
                    ServiceLocator.M4k2brbAo().Print.Error(ex);
                    // No rollback happens here; the caller owns _DBHelper and its transaction and
                    // decides whether to commit, while failures only stop later batches.
                    _TaskResult = false;
                }
            };
            // Batches are made from the source group IDs, the keys of _ParentDic.
            _DBHelper.Join(_ParentDic.Keys.ToList(), action1);
            return _Newids;
        }
        #endregion
    }
}
