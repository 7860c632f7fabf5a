using Privonex.MainSDK.GPlatform;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        /// <summary>
        /// 修改访问地址
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditVisitUrl(Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // A cancel seen here returns before any rows are touched. The finally block still
                // releases the writer.
                if (aComm.IsCancel) { return false; }
                var _SelectColumns = KeywordColumns(JW_Keyword.UUID, JW_Keyword.GroupUUID, JW_Keyword.Tag, JW_Keyword.LastUpdateTime);

                string[] _UpdateColumns = new string[] { JW_Keyword.VisitUrl, JW_Keyword.Tag, JW_Keyword.LastUpdateTime };

                //验证
                string ValidColumn = JW_Keyword.VisitUrl;
                // Validation runs once, because every selected keyword gets the same URL. If the
                // URL is invalid, every row is written with state 0 and gets the same error
                // record, and the edit is then rolled back.
                ValidResult _ValidResult = KeywordVisitUrlValidate.Validate(aKey, aData);
                LocalStatusModel _ErrorModel = null;
                if (_ValidResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ValidResult.ErrorCode;
                }

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // The selected UUIDs are split into chunks of EditorConfig.TaskCount. Each chunk
                // is read with one IN query, and the chunks run in parallel on the same connection
                // and transaction. With 250 UUIDs and a chunk size of 100, three batches run: 100,
                // 100 and 50.
                Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (items) =>
                {
                    Editor.Domain.SQL.Model.SqlWhere _SqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, items);
                    DbDataReader reader = keywordDal.ExecuteReader(keywordDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { _SqlWhere }, null, null, _SelectColumns));
                    while (reader.Read())
                    {
                        if (aComm.IsCancel) { return; }
                        MKeyword _Model = new MKeyword();
                        ReaderToModel(reader, _Model, _SelectColumns);
                        _Model.VisitUrl = aData;
                        _Model.Tag = BGroup.EditedTag(_Model.Tag);
                        _Model.LastUpdateTime = _UpdateTime;
                        _TreeStatus.Add(EDataType.Keyword, _Model.GroupUUID);
                        // Each update is keyed by one keyword.
                        Update(_DBHelper.Conn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, _Model.UUID) }, new List<MKeyword> { _Model }, _UpdateColumns);
                        //无错误
                        if (_ErrorModel == null)
                        {
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, _Model.UUID, ValidColumn);
                        }
                        else
                        {
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, _Model.UUID, ValidColumn, _ErrorModel);
                            _TaskResult = false;
                            // This break ends only the current batch's reader loop. Other batches
                            // keep running. The whole transaction is still rolled back afterwards,
                            // because _TaskResult is now false.
                            break;
                        }

                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    }
                    reader.Close();
                    reader.Dispose();
                    return;
                });                
                // The transaction is rolled back as a whole when the task was cancelled or any
                // batch met a validation error. Tree status is committed only after the database
                // commit, so the tree never marks groups whose changes were rolled back.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every exit path, including the early cancel return
                // inside the try and the exception path.
                _DBHelper.ReleaseWriter();
            }
        }

        // 移动端最低价与排名编辑依据另一产品的竞价量与排名子系统，本程序没有（见 README）
#if KEYWORD_BID_SUBSYSTEM
        /// <summary>
        /// 编辑移动端最低价格
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditMobileLowestPrice(Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid)
        {
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            //添加错误
            //修改相关状态
            //在修改数据后添加到此队列，最后统一提交
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                var _SelectColumns = new SqlColumn[] { new SqlColumn() { ColumnName = JW_Keyword._.UUID, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.GroupUUID, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.MobileCompetePrice, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.MobileBidPriceVolume }, new SqlColumn() { ColumnName = JW_Keyword._.Tag, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.Version, TableName = JW_Keyword.TableName } };
                string[] _UpdateColumns = new string[] { JW_Keyword._.MobileBidPrice, JW_Keyword._.Tag, JW_Keyword._.Version, JW_Keyword._.State };

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (items) =>
                {
                    Editor.Domain.SQL.Model.SqlWhere _SqlWhere = keywordDal.GetWhereInLong((ESqlLogicSign)0, JW_Keyword._.UUID, items, (ESqlConnectionSign)1);
                    DbDataReader reader = keywordDal.ExecuteReader(keywordDal.GetSelectCommandByPage(_DBHelper.Conn, new List<SqlWhere> { _SqlWhere }, null, null, _SelectColumns));
                    while (reader.Read())
                    {
                        if (aComm.IsCancel) { return; }
                        long _UUID = LLBaseRdaDB.GetReadInt64(reader, ((JW_Keyword)new MKeyword())._.UUID, false);
                        JW_Keyword _BidPriceVolumeModel = keywordDal.GetBidPriceVolumeByUrl(_DBHelper.Conn, _UUID);
                        // A keyword with no bid price volume row is skipped entirely. It is not
                        // updated, its group is not marked in the tree, and its errors are left as
                        // they are.
                        if (_BidPriceVolumeModel != null)
                        {
                            MKeyword _Model = new MKeyword();
                            ReaderToModel(reader, _Model, _SelectColumns);
                            //如果竞价词价格为最大的,那么价格置空
                            bool isLastMajor = BSettHelper.isKeywordLowestPrice(_DBHelper.Conn, _BidPriceVolumeModel, ((JW_Keyword)_Model).UUID);
                            // When isKeywordLowestPrice reports true, the mobile bid price is
                            // cleared to null. Otherwise it copies the price from the bid price
                            // volume row.
                            if (isLastMajor)
                            {
                                ((JW_Keyword)_Model).MobileBidPrice = null;
                            }
                            else
                            {
                                ((JW_Keyword)_Model).MobileBidPrice = _BidPriceVolumeModel.MobileBidPrice;
                            }

                            ((JW_Keyword)_Model).Tag = ETagType.Add;
                            ((JW_Keyword)_Model).Version = _UpdateTime;
                            ((JW_Keyword)_Model).State = keywordDal.MaxCodeForEdit(((JW_Keyword)_Model).State, ConstCode.MKeyword.MobileBidPrice.Chaged);
                            // The mobile state is OK only when the stored mobile compete price
                            // equals the newly assigned bid price. Any difference leaves the state
                            // unknown.
                            if (_Model.MobileCompetePrice.Decimal == _Model.MobileBidPrice.Decimal)
                            {
                                ((JW_Keyword)_Model).MobileState = ConstCode.MKeyword.MobileBidPrice.OK;
                            }
                            else
                            {
                                ((JW_Keyword)_Model).MobileState = ConstCode.MKeyword.MobileBidPrice.Unkown;
                            }

                            _TreeStatus.Add(EDataType.Keyword, ((JW_Keyword)_Model).GroupUUID);
                            if (_SqlWhere != null) { keywordDal.SetParameter(_SqlWhere.Command, JW_Keyword._.UUID, _Model.UUID); }
                            keywordDal.GenerateCommand(_DBHelper.Conn, _Model, _UpdateColumns, _SqlWhere);
                            // The general error, the mobile error and the mobile bid price error
                            // are all cleared for every keyword that was rewritten.
                            keywordDal.ClearError(_Model.UUID);
                            keywordDal.ClearMobileError(_DBHelper.Conn, _Model.UUID, GHttpClient.HttpType.PCHost);
                            keywordDal.ClearMobileBidPriceError(_DBHelper.Conn, _Model.UUID, GHttpClient.HttpType.PCHost);
                        }
                        
                    }
                    reader.Close();
                    reader.Dispose();
                    return;
                });

                // _TaskResult is never set to false in this method, so only a cancel causes a
                // rollback here.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑排名
        /// 修改QueryType为None,数据库不要修改
        /// 修改queryType为bidprep:修改queryType
        /// 修改queryType为Stat或者Basic,       
        /// 任何为值null会设置为0
        /// 前2页，3-5，6-8，9-10
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="adate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool _EditRank(Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, object adate, Domain.CommEnum.EQueryType queryType)
        {
            // adate must be a ConcurrentDictionary<long, QueryResult>. Any other type yields null,
            // and the method returns false.
            ConcurrentDictionary<long, QueryResult> aValue = adate as ConcurrentDictionary<long, QueryResult>;

            // When there are no results, the method returns before a transaction or the writer is
            // taken, so nothing needs releasing.
            if (aValue == null || aValue.Count <= 0)
            {
                return false;
            }

            // Query types other than Bidprep, ProRank and NotQuery keep this empty column list.
            string[] _UpdateColumns = new string[0];

            if (queryType == EQueryType.Bidprep)
            {
                // Only Bidprep writes the phone query type together with the rank URL, member
                // number and owner.
                _UpdateColumns = new string[] { JW_Keyword._.RankTaobao, JW_Keyword._.RankTaobaoPage, JW_Keyword._.State, JW_Keyword._.RankTaobaoOwner, JW_Keyword._.RankTaobaoUrl, JW_Keyword._.RankTaobaoNum, JW_Keyword._.PhoneQueryType, JW_Keyword._.BidprepStartDate };
            }
            if (queryType == EQueryType.ProRank)
            {
                // ProRank fills RankTaobaoUrl and RankTaobaoNum on the model below. Those columns
                // are not in this list, so they are not written for ProRank.
                _UpdateColumns = new string[] { JW_Keyword._.RankTaobao, JW_Keyword._.RankTaobaoPage, JW_Keyword._.State, JW_Keyword._.RankTaobaoOwner, JW_Keyword._.BidprepStartDate };
            }
            if (queryType == EQueryType.NotQuery)
            {
                // NotQuery writes no rank position. It stores the query type, URL, number and
                // state only.
                _UpdateColumns = new string[] { JW_Keyword._.RankTaobaoUrl, JW_Keyword._.RankTaobaoNum, JW_Keyword._.PhoneQueryType, JW_Keyword._.State };
            }            

            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            //修改相关状态
            //在修改数据后添加到此队列，最后统一提交
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                DateTime _UpdateTime = DateTime.Now;
                // The total is the number of result keys. Each key maps to exactly one keyword
                // update.
                int _TaskTotalCount = aValue.Keys.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aValue.Keys.ToList(), EditorConfig.TaskCount), (items) =>
                {
                    foreach(var item in items)
                    {
                        if (aComm.IsCancel) { return; }
                        // A missing key returns from the whole batch. Any keys after it in the
                        // same chunk are not processed.
                        if (!aValue.ContainsKey(item))
                            return;
                        var _Result = aValue[item];
                        MKeyword _Model = new MKeyword();
                        // The model is built from the query result alone, without reading the
                        // keyword row. Columns outside _UpdateColumns keep their stored values.
                        _Model.UUID = item;
                        _Model.GroupUUID = _Result.GroupUUID;
                        if (queryType == EQueryType.Bidprep)
                        {
                            ((JW_Keyword)_Model).RankTaobao = (decimal?)_Result.PositionNumber;
                            ((JW_Keyword)_Model).RankTaobaoPage = (Decimal?)_Result.PositionPage;
                            ((JW_Keyword)_Model).RankTaobaoOwner = _Result.Owner;
                            ((JW_Keyword)_Model).RankTaobaoUrl = _Result.MemberUrl;
                            ((JW_Keyword)_Model).RankTaobaoNum = (long?)_Result.MemberId;
                            ((JW_Keyword)_Model).PhoneQueryType = (int?)queryType;
                            ((JW_Keyword)_Model).BidprepStartDate = null;

                        }
                        if (queryType == EQueryType.ProRank)
                        {
                            ((JW_Keyword)_Model).RankTaobao = (decimal?)_Result.PositionNumber;
                            ((JW_Keyword)_Model).RankTaobaoPage = (Decimal?)_Result.PositionPage;
                            ((JW_Keyword)_Model).RankTaobaoOwner =_Result.Owner;
                            ((JW_Keyword)_Model).RankTaobaoUrl = _Result.MemberUrl;
                            ((JW_Keyword)_Model).RankTaobaoNum = (long?)_Result.MemberId;
                            ((JW_Keyword)_Model).BidprepStartDate = null;
                        }
                        if (queryType == EQueryType.NotQuery)
                        {
                            ((JW_Keyword)_Model).PhoneQueryType = (int?)queryType;
                            ((JW_Keyword)_Model).BidprepStartDate = null;
                        }       
                       
                        ((JW_Keyword)_Model).Tag = ETagType.Add;
                        ((JW_Keyword)_Model).Version = _UpdateTime;
                        ((JW_Keyword)_Model).State = keywordDal.MaxCodeForEdit(((JW_Keyword)_Model).State, ConstCode.MKeyword.RankPosition.Chaged);
                        keywordDal.GenerateCommand(_DBHelper.Conn, _Model, _UpdateColumns, null);
                    }
                    return;
                });
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
#endif

        /// <summary>
        /// 新增长尾词
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aParents">多个父项,多个根节点，同时进行，不断关联节点的</param>
        /// <param name="aWords"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aParents, List<string> aWords, Editor.Domain.EditorDB.MKeyword aData)
        {
            var _DBHelper = new Factory.DBHelper(aKey);//提交事物 回滚
            _DBHelper.BeginTransaction();
            //添加错误
            //添加数状态
            var _GridAgent = new Factory.GridIndexFactory(aKey);
            //修改相关状态
            //在修改数据后添加到此队列，最后统一提交
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                var _ParentSelectColumns = new SqlColumn[] { new SqlColumn() { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName }, new SqlColumn() { ColumnName = JW_Group.ID, TableName = JW_Group.TableName }, new SqlColumn() { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName }, new SqlColumn() { ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName } };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                // One row is inserted for every word under every parent. For example, 3 parents
                // and 4 words give 12 inserts.
                int _TaskTotalCount = aParents.Count * aWords.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Parents are read in parallel chunks. Each chunk inserts all of aWords for every
                // parent row it finds, so a UUID in aParents with no group row adds nothing.
                Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), (items) =>
                {
                    //获取多个父标记
                    Editor.Domain.SQL.Model.SqlWhere _SqlWhere = Factory.DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, items);
                    DbDataReader reader = Factory.DalFactory.EditorDB.Group.ExecuteReader(Factory.DalFactory.EditorDB.Group.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { _SqlWhere }, null, null, _ParentSelectColumns));
                    while (reader.Read())
                    {
                        if (aComm.IsCancel) { return; }
                        MGroup _ParentModel = new MGroup();
                        BGroup.ReaderToModel(reader, _ParentModel, _ParentSelectColumns);
                        foreach (var _item in aWords)
                        {
                            MKeyword _Model = new MKeyword();
                            _Model.Word = _item;//一级分类
                            // The keyword's own values (bid, match type, addresses) come from aData.
                            _Model.Price = aData.Price;
                            _Model.MatchType = aData.MatchType;
                            _Model.VisitUrl = aData.VisitUrl;
                            _Model.MobileVisitUrl = aData.MobileVisitUrl;
                            // Each inserted keyword gets its own new UUID, so the same word under
                            // two parents becomes two separate rows.
                            SetAddDefaultBase(aKey, _Model);
                            // The parent group supplies the keyword's group and plan.
                            _Model.GroupUUID = _ParentModel.UUID;
                            _Model.GroupID = _ParentModel.ID;
                            _Model.PlanUUID = _ParentModel.PlanUUID;
                            _Model.PlanID = _ParentModel.PlanID;
                            _Model.WordLength = System.Text.Encoding.Default.GetByteCount(_item ?? "");
                            UpdateRepeat(_Model);
                            _Model.Tag = ETagType.Add;
                            // The grid index and tree status are queued here. They are only
                            // applied after the database commit.
                            _GridAgent.Add(EDataType.Keyword, _Model.GroupUUID, _Model.UUID);
                            _TreeStatus.Add(EDataType.Keyword, _Model.GroupUUID);
                            //按父类聚拢
                            _ParentDic[_ParentModel.UUID] = _ParentModel.UUID;
                            Insert(_DBHelper.Conn, new List<MKeyword> { _Model });
                            Interlocked.Increment(ref _TaskCurrentCount);
                        }
                        // Progress is reported once per parent, after all its words are inserted.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                    reader.Close();
                    reader.Dispose();
                    return;
                });
                //检查父组名字有重复
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed first. Grid and tree changes are applied only after
                // the rows they describe are saved.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from a batch, including one surfaced through Parallel.ForEach,
                // rolls back every batch's changes.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 还原_与撤销相同
        /// 还原操作里有添加长尾词操作，因为会有重复添加所以有重复名称验证
        /// 
        /// 当操作的是父节点时，如果父节点被删除，那么无法还原
        /// 当操作的是长尾词自己时，事物中处理
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectUuids"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectUuids)
        {
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            //添加错误
            //添加数状态
            var _GridAgent = new Factory.GridIndexFactory(aKey);
            //修改相关状态
            //在修改数据后添加到此队列，最后统一提交
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                var _SelectColumns = KeywordColumns(JW_Keyword.UUID, JW_Keyword.GroupUUID, JW_Keyword.Tag);
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (items) =>
                {
                    Editor.Domain.SQL.Model.SqlWhere _SqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, items);
                    DbDataReader reader = keywordDal.ExecuteReader(keywordDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { _SqlWhere }, null, null, _SelectColumns));
                    while (reader.Read())
                    {
                        if (aComm.IsCancel) { return; }
#if KEYWORD_REDO_LOG
                        // UUID and GroupUUID are read straight from the reader, before the full
                        // row is mapped.
                        long _UUID = LLBaseRdaDB.GetReadInt64(reader,((JW_Keyword)new MKeyword())._.UUID, false);
                        long _GroupUUID = LLBaseRdaDB.GetReadInt64(reader,((JW_Keyword)new MKeyword())._.GroupUUID, false);
                        //检查当前还本身,检查通过创建，说明不是从文件导入的长尾词
                        MKeyword _KeyModel = keywordDal.GetByUUID(_DBHelper.Conn, _UUID, false);
                        if (_KeyModel != null)  //是以前被撤回过的或者说通过文件导入的长尾词,记录里必须有插入记录才可以
                        {
                            // The database, grid and tree each record the delete and re-add for
                            // this keyword and its group.
                            keywordDal.DeleteReAdd(_DBHelper.Conn, _UUID, _GroupUUID);
                            _GridAgent.DeleteReAdd(EDataType.Keyword, _UUID, _GroupUUID, _KeyModel.BusinessUUID);
                            //DEL-ADD
                            _TreeStatus.DeleteReAdd(EDataType.Keyword, _KeyModel.GroupUUID);
                            //按父类聚拢，有利于其它类型的商业相同
                            using (DbDataReader drs = _DalActionFactory.CreateIRpl(ERPLType.REDO).GetListKeys(_DBHelper.Conn, EActionType.Delete, EDataType.Keyword, _UUID, ERPLLimit.LIMIT_1))
                            {
                                if (drs != null)
                                {
                                    while (drs.Read())
                                    {
                                        long _ParentUUID = LLBaseRdaDB.GetReadInt64(drs, CommSQL.ReplaceColumn(AModeSQL.ReplaceModel(new JH_Rpl()._.MainKey))); ;
                                        JW_Group pModel = keywordDal.GetGroups(_DBHelper.Conn, _ParentUUID, false);
                                        // A parent group that no longer exists, or whose data type
                                        // is not 5, is not added to the duplicate-name check.
                                        if (pModel != null)
                                        {
                                            if (pModel._.DataType.Obj == EDataType.Keyword)
                                            {
                                                if (!_ParentDic.ContainsKey(pModel.UUID))
                                                {
                                                    _ParentDic[pModel.UUID] = pModel.UUID;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
#else
                        // 另一产品的撤销记录（重做日志）本程序没有：各行按本行还原
                        MKeyword _KeyModel;
#endif
                        {
                            // If the keyword is not found by UUID, it is restored from the
                            // selected row itself.
                            _KeyModel = new MKeyword();
                            ReaderToModel(reader, _KeyModel, _SelectColumns);
                            // A new keyword is removed from the grid index and deleted. Any
                            // other tag is restored in place from its backup columns.
                            if (_KeyModel.Tag == ETagType.Add)
                            {
                                _GridAgent.Delete(EDataType.Keyword, _KeyModel.UUID);
                                keywordDal.ExecuteNonQuery(keywordDal.GetDeleteCommand(_DBHelper.Conn, _KeyModel.UUID));
                            }
                            else
                            {
                                keywordDal.ExecuteNonQuery(keywordDal.GetRestoreCommand(_DBHelper.Conn, _KeyModel.UUID));
                            }
                            _TreeStatus.Add(EDataType.Keyword, _KeyModel.GroupUUID);
                            //按父类聚拢，有利于其它类型的商业相同
#if KEYWORD_REDO_LOG
                            using (DbDataReader drs = _DalActionFactory.CreateIRpl(ERPLType.REDO).GetListKeys(_DBHelper.Conn, EActionType.AddGroupChild, EDataType.Keyword, _KeyModel.ParentUUID, ERPLLimit.LIMIT_1))
                            {
                                if (drs != null)
                                {
                                    while (drs.Read())
                                    {
                                        long _ParentUUID = LLBaseRdaDB.GetReadInt64(drs, CommSQL.ReplaceColumn(AModeSQL.ReplaceModel(new JH_Rpl()._.MainKey)));
                                        JW_Group pModel = keywordDal.GetGroups(_DBHelper.Conn, _ParentUUID, false);
                                        if (pModel != null)
                                        {
                                            if (pModel._.DataType.Obj == EDataType.Keyword)
                                            {
                                                if (!_ParentDic.ContainsKey(pModel.UUID))
                                                {
                                                    _ParentDic[pModel.UUID] = pModel.UUID;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
#else
                            _ParentDic[_KeyModel.GroupUUID] = _KeyModel.GroupUUID;
#endif
                        }
                    }
                    reader.Close();
                    reader.Dispose();
                    return;
                });
                //检查父组名字有重复
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 长尾词删除重新新增时检查父标记,用于还原
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aGridAgent"></param>
        /// <param name="aTreeStatus"></param>
        /// <param name="aUUID">父组UUID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(Domain.Common.TaskCommand aComm, DbConnection aConn, Editor.Domain.Common.DBKey aKey, GridIndexFactory aGridAgent, Factory.TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // This method opens no transaction of its own. It works on the caller's connection,
            // grid agent and tree status, and the caller owns commit and rollback.
            try
            {
                if (aComm.IsCancel) { return false; }
                var _SelectColumns = KeywordColumns(JW_Keyword.UUID, JW_Keyword.GroupUUID, JW_Keyword.Tag);
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> wes = new List<SqlWhere>();
                // Every keyword in the given group is processed, regardless of which keywords were
                // selected.
                SqlWhere we = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aUUID);
                wes.Add(we);
                DbCommand cmd = keywordDal.GetSelectCommand(aConn, wes, null,null, _SelectColumns);
                // The restore and delete commands are built once and have their UUID parameter
                // rebound for each row.
                DbCommand _RestoreCommand = keywordDal.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCommand = keywordDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader reader = keywordDal.ExecuteReader(cmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // A cancel here returns false after earlier rows were already changed
                            // on the caller's connection. Those changes stay until the caller
                            // rolls back.
                            if (aComm.IsCancel) { return false; }
                            MKeyword _KeyModel = new MKeyword();
                            ReaderToModel(reader, _KeyModel, _SelectColumns);
                            // New rows are deleted and removed from the grid index. All other
                            // rows are restored.
                            if (_KeyModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Keyword, _KeyModel.UUID);
                                keywordDal.SetParameter(_DeleteCommand, JW_Keyword.UUID, _KeyModel.UUID);
                                keywordDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                keywordDal.SetParameter(_RestoreCommand, JW_Keyword.UUID, _KeyModel.UUID);
                                keywordDal.ExecuteNonQuery(_RestoreCommand);
                            }
                            // The group UUID is stored as both key and value, so a group with many
                            // keywords is checked once.
                            _ParentDic[_KeyModel.GroupUUID] = _KeyModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Keyword, _KeyModel.GroupUUID);
                        }
                    }
                }
                //检查父组名字有重复
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // The duplicate-name check runs before returning true, so an exception from it
                    // makes the method return false.
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false. Nothing is rolled back here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        // 删除重建依据另一产品的撤销记录（重做日志 JH_Rpl 与其 IRpl 访问），本程序没有这一子系统（见 README）
#if KEYWORD_REDO_LOG
        /// <summary>
        /// 删除重建,用于没有子节点的节点
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectUuids"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectUuids)
        {
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            //添加错误
            //添加数状态
            var _GridAgent = new Factory.GridIndexFactory(aKey);
            //修改相关状态
            //在修改数据后添加到此队列，最后统一提交
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                var _SelectColumns = new SqlColumn[] { new SqlColumn() { ColumnName = JW_Keyword._.UUID, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.BusinessUUID, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.DataType, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.GroupUUID, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.ParentUUID, TableName = JW_Keyword.TableName }, new SqlColumn() { ColumnName = JW_Keyword._.Tag, TableName = JW_Keyword.TableName } };
                // Only Tag and State are written back for each re-added keyword.
                string[] _UpdateColumns = new string[] { JW_Keyword._.Tag, JW_Keyword._.State };
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (items) =>
                {
                    Editor.Domain.SQL.Model.SqlWhere _SqlWhere = keywordDal.GetWhereInLong((ESqlLogicSign)0, JW_Keyword._.UUID, items, (ESqlConnectionSign)1);
                    DbDataReader reader = keywordDal.ExecuteReader(keywordDal.GetSelectCommandByPage(_DBHelper.Conn, new List<SqlWhere> { _SqlWhere }, null, null, _SelectColumns));
                    while (reader.Read())
                    {
                        if (aComm.IsCancel) { return; }
                        MKeyword _Model = new MKeyword();
                        ReaderToModel(reader, _Model, _SelectColumns);
                        //是不是从DEL_IDEL来的数据，如果是在清空这张表针对这个UUID的数据，
                        //然后添加数据，如果不是从DEL_IDEL来的数据，清空这张表针对这个UUID的数据
                        using (DbDataReader drs = _DalActionFactory.CreateIRpl(ERPLType.REDO).GetListKeys(_DBHelper.Conn, EActionType.Delete, ((JW_Keyword)_Model)._.DataType.Obj, ((JW_Keyword)_Model)._.UUID.Obj))
                        {
                            if (drs != null)
                            {
                                // The re-add steps run once for every delete entry returned, since
                                // this lookup has no row limit.
                                while (drs.Read())
                                {
                                    keywordDal.DeleteReAdd(_DBHelper.Conn, _Model.UUID, _Model.GroupUUID);
                                    _GridAgent.DeleteReAdd(EDataType.Keyword, _Model.UUID, _Model.GroupUUID, _Model.BusinessUUID);
                                    //DEL-ADD
                                    _TreeStatus.DeleteReAdd(EDataType.Keyword, ((JW_Keyword)_Model).GroupUUID);
                                    // Tag 1 and the current time are set before the update, so the
                                    // re-added row is recorded as edited now.
                                    _Model.Tag = ETagType.Add;
                                    _Model.Version = DateTime.Now;
                                    if (_SqlWhere != null) { keywordDal.SetParameter(_SqlWhere.Command, JW_Keyword._.UUID, _Model.UUID); }
                                    keywordDal.GenerateCommand(_DBHelper.Conn, _Model, _UpdateColumns, _SqlWhere);
                                    // The delete entry's main key is taken as the parent group. If
                                    // that group is missing, no insert is attempted.
                                    long _ParentUUID = LLBaseRdaDB.GetReadInt64(drs, CommSQL.ReplaceColumn(AModeSQL.ReplaceModel(new JH_Rpl()._.MainKey)));
                                    JW_Group pModel = keywordDal.GetGroups(_DBHelper.Conn, _ParentUUID, false);
                                    if (pModel != null)
                                    {
                                        //按父类聚拢，有利于其它类型的商业相同
                                        if (pModel._.DataType.Obj == EDataType.Keyword)
                                        {
                                            // An insert happens only when the keyword does not
                                            // already exist. For parents of data type 5, SetToTop
                                            // is tried first, and the row is inserted only when
                                            // SetToTop returns false.
                                            if (!_Model.GenerateExisted(_DBHelper.Conn))
                                            {
                                                if (!BKeywordHelper.SetToTop(aComm, _DBHelper.Conn, _Model, pModel, EDataType.Keyword))
                                                {
                                                    _Model.GenerateInsert(_DBHelper.Conn);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For parents of other data types, the keyword is
                                            // inserted directly when it does not exist.
                                            if (!_Model.GenerateExisted(_DBHelper.Conn))
                                            {
                                                _Model.GenerateInsert(_DBHelper.Conn);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    reader.Close();
                    reader.Dispose();
                    return;
                });
                // _TaskResult stays true throughout, so only a cancel causes a rollback here.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
#endif

    }
}
