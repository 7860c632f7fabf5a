/*
 * Reads idea records joined with their plan and group, optionally with report totals, and maps
 * each row into an MIdea. The ID-list overloads turn a list of IDs into one equality or contains
 * condition on JW_Idea.UUID and forward it to the condition-based GetListUnion or GetListFull.
 * Those build the command through ideaDal and read every row. For each row they copy the plan and
 * group name and pause columns, summarise the online state of the idea's images and format the
 * group image counts, then call SetViewValue. The GetDataReader variants build the same kinds of
 * command but hand them to a caller-supplied callback instead of building models. Every public
 * method catches any exception and logs it through ServiceLocator, then returns null or nothing,
 * so callers must tell null (failure) apart from an empty list (no input or no rows).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Runtime.CompilerServices;

using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;


using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Enum;
using Bootstrap2;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 创意(JW_Idea)表 业务逻辑 附属实现 BIdea
    /// </summary>
    public static partial class BIdea
    {
        #region GetGroupIDList 获取GroupID 底下的ideaID列表
        /// <summary>
        /// 获取ideaID列表对应的GroupID列表
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aUUIDs">IdeaID列表</param>
        /// <returns>GroupID列表</returns>
        public static List<long> GetGroupIDList(DBKey aKey, List<long> aUUIDs)
        {
            // Collects the group IDs from every batch in one list, so IDs from later batches are
            // appended after those from earlier ones.
            List<long> aGroupIdList = new List<long>();
            try
            {
                // Null or empty input yields a new empty list without a query; null is returned
                // only by the catch path below.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<long>();
                }

                // Splits the IDs with a per-batch size argument of 10000, and each resulting batch
                // runs its own query below, so no single IN clause has to carry the whole input.
                List<List<long>> aSplitIDLists = TaskSplitHelper<long>.SplitCollectionsByPer(aUUIDs, 10000);
                foreach (List<long> aSplitIDList in aSplitIDLists)
                {
                    StringBuilder aQuery = new StringBuilder();
                    // DISTINCT removes repeated group IDs only within one batch's query, so a
                    // group whose ideas fall into two batches is added once per batch.
                    aQuery.Append("SELECT Distinct(idea.IGroupID) FROM idea ");

                    // A batch of exactly one ID uses an equality test instead of an IN list.
                    if (aSplitIDList.Count == 1)
                    {

                        // The ID is a long, so its text form contains only digits and an optional
                        // minus sign, and the SQL text stays well-formed.
                        aQuery.Append("WHERE idea.IID =  " + aSplitIDList[0] + " ");

                    }
                    else
                    {
                        //拼接where条件

                        StringBuilder sbWhere = new StringBuilder();

                        // Builds a comma-separated ID list; for IDs [3, 8] the builder holds
                        // "3,8," before the trailing comma is removed.
                        foreach (long paramID in aSplitIDList)
                        {
                            sbWhere.Append(paramID);
                            sbWhere.Append(",");
                        }
                        int length = sbWhere.Length;

                        // Drops the final comma. This branch only runs for two or more IDs, so the
                        // text is at least "a,b," long and the Remove index is valid; "3,8,"
                        // becomes "3,8", giving "WHERE idea.IID in (3,8)".
                        sbWhere = sbWhere.Remove(length - 1, 1);
                        aQuery.Append(" WHERE idea.IID in (" + sbWhere.ToString() + ") ");
                    }
                    // A new DBHelper is built from the same key for each batch, and its Conn is
                    // the connection the command runs on.
                    DBHelper aDbHelper = new DBHelper(aKey);

                    // The finished SQL text goes through the idea DAL's custom-command builder
                    // with null as the parameter argument, because the ID values are already
                    // written into the text.
                    DbCommand aCommand = DalFactory.EditorDB.Idea.GetCustomCommand(aDbHelper.Conn, aQuery.ToString(), null);
                    using (DbDataReader aReader = ideaDal.ExecuteReader(aCommand))
                    {
                        // A null reader is treated as a batch with no rows rather than as an
                        // error.
                        if (aReader != null)
                        {
                            while (aReader.Read())
                            {
                                // Each row contributes one group ID, converted from the IGroupID
                                // column with MyConvert.ToLong.
                                aGroupIdList.Add(MyConvert.ToLong(aReader["IGroupID"]));
                            }
                        }
                    }
                }
                return aGroupIdList;
            }
            catch (Exception e)
            {
                // A failure in any batch is logged and discards the IDs gathered from earlier
                // batches by returning null.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        #endregion

        #region  GetListByID 通过IdeaID查询对应的Plan、Group和Idae标题、描述1 、描述2
        /// <summary>
        /// 通过IdeaID查询对应的Plan、Group和Idae标题、描述1 、描述2
        /// </summary>
        /// <param name="accountID">账户ID</param>
        /// <param name="ID">IdeaID</param>
        /// <returns>创意信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommonIdeaModel GetListByID(Int64 accountID, Int64 ID)
        {
            // Stays null unless a row is found. The method therefore has three outcomes: an empty
            // model for ID 0, null for no matching row or an error, and a filled model otherwise.
            CommonIdeaModel aMC = null;
            try
            {
                // ID 0 short-circuits without touching the database. It returns an empty model,
                // which is distinct from the null returned when no row matches.
                if (ID == 0)
                {
                    return new CommonIdeaModel();
                }
                
                // The key is built here from the account ID instead of being passed in.
                // EDBType.EditorDB sets the database type and the account ID's text fills Key;
                // account 1001, for example, gives Key "1001".
                DBKey aKey = new DBKey();
                aKey.DBType = EDBType.EditorDB;
                aKey.Key =accountID.ToString();

               
                List<SqlWhere> aWheres = new List<SqlWhere>();
                // Filters on JW_Idea.ID, whereas the ID-list overloads below filter on
                // JW_Idea.UUID.
                SqlWhere aWhereEqual = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.ID, ID);
                aWheres.Add(aWhereEqual);

                // Passing null as the params argument makes aColumns null rather than an empty
                // array inside GetListUnion, and that null is what ReaderToModel receives there. A
                // null result from a failed query is handled the same as no rows.
                List<MIdea> aList = GetListUnion(aKey, aWheres, null, null, null);
                if (aList!=null && aList.Count>0)
                {
                    aMC = new CommonIdeaModel();
                    // Only the first row is used. The plan and group names come from the PName and
                    // GName values that GetListUnion copies out of the joined row.
                    aMC.IdeaID = aList[0].ID;
                    aMC.IdeaTitle = aList[0].Title;
                    aMC.IdeaDes1 =aList[0].Desc1;
                    aMC.IdeaDes2 = aList[0].Desc2;

                    aMC.PlanName = aList[0].PName;
                    aMC.GroupName = aList[0].GName;
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                aMC = null;
            }
            return aMC;
        }

        #endregion

        #region GetListUnion 经计划、单元联合查询（附创意设备状态，创意组已挂载的MImage数量汇总）


        /// <summary>
        /// 经计划、单元联合查询（附创意设备状态，创意组已挂载的MImage数量汇总）
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aWheres">筛选条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <param name="aGroups">分组条件</param>
        /// <param name="aColumns">查询列名</param>
        /// <returns>记录集合</returns>
        public static List<MIdea> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // Starts empty, so a query that matches nothing returns an empty list; only the
                // catch path returns null.
                List<MIdea> rList = new List<MIdea>();
                DBHelper aDBHelper = new DBHelper(aKey);
                // The DAL builds the idea-plus-plan-and-group join from the given conditions.
                // Sorts, groups and column choice are passed through unchanged, and any of them
                // may be null.
                DbCommand aCommand = ideaDal.GetSelectUnionCommand(aDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader aReader = ideaDal.ExecuteReader(aCommand))
                {
                    if (aReader != null)
                    {
                        while (aReader.Read())
                        {
                            MIdea aM = new MIdea();
                            // ReaderToModel fills the idea's own fields selected by aColumns. The
                            // joined columns below are read separately by name, so the command
                            // must return PName, PPause, GName, GPause, IImages, IGImages,
                            // IGPCImages and IGMobileImages for every row.
                            BIdea.ReaderToModel(aReader, aM, aColumns);
                            object o = null;
                            o = aReader["PName"];
                            // Each joined value is copied only when it is not DBNull, so a null in
                            // the row leaves the model's default value in place.
                            if (o != DBNull.Value)
                            {
                                aM.PName = o.ToString();
                            }
                            o = aReader["PPause"];
                            if (o != DBNull.Value)
                            {
                                // The pause value is read as a short and cast to EPause; a C# enum
                                // cast does no range check, so any stored number is accepted as an
                                // EPause.
                                aM.PPause = (EPause)MyConvert.ToShort(o);
                            }
                            o = aReader["GName"];
                            if (o != DBNull.Value)
                            {
                                aM.GName = o.ToString();
                            }
                            o = aReader["GPause"];
                            if (o != DBNull.Value)
                            {
                                aM.GPause = (EPause)MyConvert.ToShort(o);
                            }

                            o = aReader["IImages"];
                            if (o != DBNull.Value)
                            {
                                // IImages holds a JSON array of image IDs, such as "[12,15]",
                                // which MyJson deserializes into a list of longs.
                                List<long> mList = MyJson.Deserialize<List<long>>(o.ToString());
                                if (mList != null && mList.Count > 0)
                                {
                                    // The first image sets the baseline. If its state cannot be
                                    // fetched the summary is "未知"; otherwise the binder text of
                                    // its OnlineStatus becomes the state that every image is
                                    // compared with.
                                    MImage tempImage = ImageFactory.GetImageState(aKey,mList[0]);
                                    string aImageState = string.Empty;
                                    if (tempImage == null)
                                    {
                                        aImageState = "未知";
                                    }
                                    else {
                                        aImageState = tempImage.OnlineStatus.GetAttachBinderData();
                                        // Walks all the IDs, the first one included again. A fetch
                                        // returning null stops the walk and keeps the state found
                                        // so far, and the first status that differs turns the
                                        // summary into "部分在线". For statuses A, A the result stays
                                        // A; for A, B it becomes "部分在线".
                                        foreach (long id in mList)
                                        {
                                            // Each lookup is a separate ImageFactory.GetImageState
                                            // call, so a row with n image IDs makes up to n + 1
                                            // calls, counting the baseline fetch.
                                            MImage tImage = ImageFactory.GetImageState(aKey, id);
                                            if (tImage == null)
                                            {
                                                break;
                                            }
                                            if (tImage.OnlineStatus.GetAttachBinderData().Equals(aImageState) == false)
                                            {
                                                aImageState = "部分在线";
                                                break;
                                            }
                                        }
                                    }
                                    // Set only when the list has at least one ID, so an empty
                                    // array or a null deserialization leaves VImageState unset.
                                    aM.VImageState = aImageState;
                                }
                            }
                            o = aReader["IGImages"];
                            if (o != DBNull.Value)
                            {
                                // The group image count N is shown as "0 / N"; for example, 4
                                // becomes "0 / 4" and 0 becomes "0 / 0".
                                int temp = MyConvert.ToInt(o);
                                if (temp == 0)
                                {
                                    aM.VGroupImages = "0 / 0";
                                }
                                else {
                                    aM.VGroupImages = "0 / " + temp.ToString() + "";
                                }
                            }

                            int Count1=0 ;
                            int Count2=0 ;

                            o = aReader["IGPCImages"];
                            if (o != DBNull.Value)
                            {
                                // The PC and mobile counts are stored as text in VGroupPCImages
                                // and VGroupMobileImages, and a DBNull leaves the matching field
                                // unset.
                                Count1 = MyConvert.ToInt(o);
                                aM.VGroupPCImages = Count1.ToString();
                            }
                            o = aReader["IGMobileImages"];
                            if (o != DBNull.Value)
                            {
                                Count2 = MyConvert.ToInt(o);
                                aM.VGroupMobileImages = Count2.ToString();
                            }

                            // Called only after every column, the joined ones included, has been
                            // copied, so it sees the complete row.
                            aM.SetViewValue();
                            rList.Add(aM);

                        }
                    }
                }

                return rList;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                // A failure on any row is logged, including one in a per-image lookup, and every
                // row read so far is dropped in favour of null.
                return null;
            }
        }
        #endregion

        #region GetListUnion  依创意IdeaID查询
        /// <summary>
        /// 依创意IdeaID进行查询，可选择查询的列名
        /// include：JW_Idea表，JW_Unit表，JW_Plan表 三张表
        /// JW_Unit表，JW_Plan表 会查询出对应的pName、pPause、uName、uPause
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aUUIDs">IdeaID列表</param>
        /// <param name="aColumns">查询列名(带表名前缀，列如：JW_Idea.ID)</param>
        /// <returns>记录集合</returns>
        public static List<MIdea> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                // Null or empty ID lists return an empty list without running a query.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MIdea>();
                }
                List<SqlWhere> aWheres = new List<SqlWhere>();
                // One ID becomes an equality filter on JW_Idea.UUID and several become a contains
                // filter over the whole list. Either way, that single condition goes to the
                // condition-based overload with no sorts or groups.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhereEqual = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aUUIDs[0]);
                    aWheres.Add(aWhereEqual);
                }
                else
                {
                    SqlWhere aWhereContain = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUUIDs);
                    aWheres.Add(aWhereContain);
                }
                return GetListUnion(aKey, aWheres, null, null, aColumns);
            }
            catch (Exception e)
            {
                // The condition-based overload catches its own errors, so this handler only sees
                // failures raised while the filter is built.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion


        #region GetListFull 经计划、单元联合查询(包含汇总数据)
        /// <summary>
        /// 经计划、单元联合查询附带汇总数据
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aWheres">筛选条件</param>
        /// <param name="aRecordReportFilter">报表统计筛选条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <param name="aGroups">分组条件</param>
        /// <param name="aColumns">查询列名</param>
        /// <returns>记录集合</returns>
        public static List<MIdea> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MIdea> rList = new List<MIdea>();
                DBHelper aDBHelper = new DBHelper(aKey);
                // StartDate, EndDate and DeviceType are read from aRecordReportFilter and given to
                // the DAL along with the conditions. A null filter therefore throws here and ends
                // in the catch with a null result.
                DbCommand aCommand = ideaDal.GetSelectFullCommand(aDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate
                        , aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader aReader = ideaDal.ExecuteReader(aCommand))
                {
                    if (aReader != null)
                    {
                        while (aReader.Read())
                        {
                            MIdea aM = new MIdea();
                            // Mapping up to the group counts matches GetListUnion step for step,
                            // so the same column names, null handling and image-state rules apply
                            // to both methods.
                            BIdea.ReaderToModel(aReader, aM, aColumns);
                            object o = null;
                            o = aReader["PName"];
                            if (o != DBNull.Value)
                            {
                                aM.PName = o.ToString();
                            }
                            o = aReader["PPause"];
                            if (o != DBNull.Value)
                            {
                                aM.PPause= (EPause)MyConvert.ToShort(o);
                            }
                            o = aReader["GName"];
                            if (o != DBNull.Value)
                            {
                                aM.GName = o.ToString();
                            }
                            o = aReader["GPause"];
                            if (o != DBNull.Value)
                            {
                                aM.GPause = (EPause)MyConvert.ToShort(o);
                            }

                            o = aReader["IImages"];
                            if (o != DBNull.Value)
                            {
                                List<long> mList = MyJson.Deserialize<List<long>>(o.ToString());
                                if (mList != null && mList.Count > 0)
                                {
                                    MImage tempImage = ImageFactory.GetImageState(aKey,mList[0]);
                                    string aImageState = string.Empty;
                                    if (tempImage == null)
                                    {
                                        aImageState = "未知";
                                    }
                                    else {
                                        aImageState = tempImage.OnlineStatus.GetAttachBinderData();
                                        foreach (long id in mList)
                                        {
                                            MImage tImage = ImageFactory.GetImageState(aKey, id);
                                            if (tImage == null)
                                            {
                                                break;
                                            }
                                            if (tImage.OnlineStatus.GetAttachBinderData().Equals(aImageState) == false)
                                            {
                                                aImageState = "部分在线";
                                                break;
                                            }
                                        }
                                    }
                                    aM.VImageState = aImageState;
                                }
                            }

                            o = aReader["IGImages"];
                            if (o != DBNull.Value)
                            {
                                int temp = MyConvert.ToInt(o);
                                if (temp == 0)
                                {
                                    aM.VGroupImages = "0 / 0";
                                }
                                else {
                                    aM.VGroupImages = "0 / " + temp.ToString() + "";
                                }
                            }

                            int Count1 = 0;
                            int Count2 = 0;
                            o = aReader["IGPCImages"];
                            if (o != DBNull.Value)
                            {
                                Count1 = MyConvert.ToInt(o);
                                aM.VGroupPCImages = Count1.ToString();
                            }

                            o = aReader["IGMobileImages"];
                            if (o != DBNull.Value)
                            {
                                Count2 = MyConvert.ToInt(o);
                                aM.VGroupMobileImages = Count2.ToString();

                            }

                            o = aReader[DBName.FN_RCtr];
                            if (o != DBNull.Value)
                            {
                                aM.RCtr = MyConvert.ToDouble(o);
                            }
                            o = aReader[DBName.FN_RImpression];
                            if (o != DBNull.Value)
                            {
                                // RImpression and RClick are unboxed directly to Int64, so these
                                // columns must arrive as 64-bit integers. Any other boxed type
                                // throws InvalidCastException and the whole call returns null.
                                aM.RImpression = (Int64)o;
                            }
                            o = aReader[DBName.FN_RClick];
                            if (o != DBNull.Value)
                            {
                                aM.RClick = (Int64)o;
                            }
                            o = aReader[DBName.FN_RCpc];
                            if (o != DBNull.Value)
                            {
                                aM.RCpc = MyConvert.ToDouble(o);
                            }
                            o = aReader[DBName.FN_RCost];
                            if (o != DBNull.Value)
                            {
                                aM.RCost = MyConvert.ToDouble(o);
                            }

                            aM.SetViewValue();
                            rList.Add(aM);
                        }
                    }
                }
                return rList;
            }
            catch (Exception e)
            {
                // A failure on any row is logged and discards all rows read so far by returning
                // null.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion

        #region GetListFull 经关键字ideaIDs联合查询(包含汇总数据)
        /// <summary>
        /// 经关键字ideaIDs联合查询(包含汇总数据)
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aUUIDs">IDs列表</param>
        /// <param name="aRecordReportFilter">报表统计筛选条件</param>
        /// <param name="aColumns">查询列名</param>
        /// <returns>记录集合</returns>
        public static List<MIdea> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                // Null or empty ID lists return an empty list before the report filter is touched,
                // so a null filter only matters once IDs are given.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MIdea>();
                }
                List<SqlWhere> aWheres = new List<SqlWhere>();
                // Uses the same UUID filter choice as the ID-list GetListUnion: equality for one
                // ID and contains for several.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhereEqual = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aUUIDs[0]);
                    aWheres.Add(aWhereEqual);
                }
                else
                {
                    SqlWhere aWhereContain = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUUIDs);
                    aWheres.Add(aWhereContain);
                }
                // The condition-based GetListFull catches its own errors, so failures there come
                // back as null without reaching this catch.
                return BIdea.GetListFull(aKey, aWheres, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion

        #region GetDataReader 递回查询创意(JW_Idea)表 含条件多条记录(自行处理DbDataReader)
        /// <summary>
        /// 递回查询创意(JW_Idea)表 含条件多条记录，使用回调函数处理数据
        /// <para>下面的代码可以查询数据并处理任意条记录</para>
        /// <para>BIdea.GetDataReader(DBKey.MyDB,null,null,null,new TestCallBack());</para>
        /// <para>在TestCallBack类中实现IDbDataReaderCallBack接口需要覆盖的方法DoCallback</para>>
        /// <para>对其中aDbDataReader作逐条处理</para>
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aWheres">筛选条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <param name="aGroups">分组条件</param>
        /// <param name="aCallback">回调函数</param>
        /// <param name="aColumns">查询列名</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                // Builds the plain single-table select, with no join. The command goes to the
                // command-and-callback overload of GetDataReader, which is handed aCallback.
                DBHelper aDBHelper = new DBHelper(aKey);
                BIdea.GetDataReader(ideaDal.GetSelectCommand(aDBHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception e)
            {
                // Errors are only logged. The method returns nothing, so the caller can tell a
                // failure from an empty result only by what the callback received.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion

        #region GetDataReaderUnion 查询创意（JW_Idea）表 含条件多条记录(自行处理DbDataReader)
        /// <summary>
        /// 递回查询创意（JW_Idea）表 含条件多条记录，使用回调函数处理数据
        /// <para>下面的代码可以查询数据并处理任意条记录</para>
        /// <para>BIdea.GetDataReaderUnion(DBKey.MyDB, SqlWhere, null, null, new TestCallBack());</para>
        /// <para>在TestCallBack类中实现IDbDataReaderCallBack接口需要覆盖的方法DoCallback</para>>
        /// <para>对其中aDbDataReader作逐条处理</para>
        /// <para>举例：SqlWhere = new List<SqlWhere> { ideaDal.GetWhereLikeStr(ESqlConnectionSign.AND, JW_Idea0.FieldName, txtName.Text, true) }; </para>
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aWheres">筛选条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <param name="aGroups">分组条件</param>
        /// <param name="aCallback">回调函数</param>
        /// <param name="aColumns">查询列名</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper aDBHelper = new DBHelper(aKey);
                // Works like GetDataReader but passes the join command that GetListUnion reads, so
                // the callback gets a reader over the same joined columns, such as PName and
                // GName.
                BIdea.GetDataReader(ideaDal.GetSelectUnionCommand(aDBHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion

        #region GetDataReaderFull 查询创意（JW_Idea）表 含条件多条记录(自行处理DbDataReader)
        /// <summary>
        /// 递回查询创意（JW_Idea）表 含条件多条记录，使用回调函数处理数据
        /// <para>下面的代码可以查询数据并处理任意条记录</para>
        /// <para>BIdea.GetDataReaderFull(DBKey.MyDB, SqlWhere, null, null, new TestCallBack());</para>
        /// <para>在TestCallBack类中实现IDbDataReaderCallBack接口需要覆盖的方法DoCallback</para>>
        /// <para>对其中aDbDataReader作逐条处理</para>
        /// <para>举例：SqlWhere = new List<SqlWhere> { ideaDal.GetWhereLikeStr(ESqlConnectionSign.AND, JW_Idea0.FieldName, txtName.Text, true) }; </para>
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aWheres">筛选条件</param>
        /// <param name="aRecordReportFilter">报表统计筛选条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <param name="aGroups">分组条件</param>
        /// <param name="aCallback">回调函数</param>
        /// <param name="aColumns">查询列名</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper aDBHelper = new DBHelper(aKey);
               // Passes the report-totals join command that GetListFull reads. A null report
               // filter throws before any command exists, and that error is only logged.
               BIdea.GetDataReader(ideaDal.GetSelectFullCommand(aDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate
                        , aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion


        #region GetByIndex 经主索引查询 含完全字段
        /// <summary>
        /// 经主索引查询创意(JW_Idea)表 含完全字段
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aUUID">主索引</param>
        /// <param name="aColumns">查询列名</param>
        /// <returns>记录</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MIdea GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper aDBHelper = new DBHelper(aKey);
                // Turns the key into a connection and delegates to the connection-based
                // GetByIndex. Any exception reaching this method is logged and gives null.
                return BIdea.GetByIndex(aDBHelper.Conn, aUUID, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion

        #region GetByRepeat 通过IPlanID,IGroupID,IRepeat查询
        /// <summary>
        /// 查询创意(JW_Idea)表
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aPlanUuid">IPlanID</param>
        /// <param name="aGroupUuid">IGroupID</param>
        /// <param name="aRepeat">IRepeat</param>
        /// <param name="aColumns">查询列名</param>
        /// <returns>记录</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MIdea GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                // The outer try covers creating the DBHelper and the inner one covers building and
                // running the query; both log the error and return null.
                DBHelper aDBHelper = new DBHelper(aKey);
                try
                {
                    List<SqlWhere> aWheres = new List<SqlWhere>();
                    // The three conditions are joined with And, so a match needs the same Repeat
                    // text, plan UUID and group UUID.
                    SqlWhere aWhereEqual = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.Repeat, aRepeat);
                    aWheres.Add(aWhereEqual);

                    SqlWhere aW1 = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.PlanUUID, aPlanUuid);
                    aWheres.Add(aW1);

                    SqlWhere aW2 = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, aGroupUuid);
                    aWheres.Add(aW2);

                    List<SqlColumn> aSqlColumnList = new List<SqlColumn>();
                    // Plain column names become SqlColumn entries on the JW_Idea table, so each
                    // name has to be a column of that table. The same names drive both the select
                    // list and ReaderToModel.
                    foreach (string temp in aColumns)
                    {
                        aSqlColumnList.Add(new SqlColumn() { ColumnName = temp, TableName = JW_Idea.TableName });
                    }

                    List<MIdea> aList = new List<MIdea>();

                    DbCommand aCommand = ideaDal.GetSelectCommand(aDBHelper.Conn, aWheres, null, null,aSqlColumnList.ToArray());
                    using (DbDataReader aReader = ideaDal.ExecuteReader(aCommand))
                    {
                        if (aReader != null)
                        {
                            // Only the first row is mapped before the loop breaks, so further
                            // matches are ignored; no row leads to a null result.
                            while (aReader.Read())
                            {
                                MIdea aM = new MIdea();
                                BIdea.ReaderToModel(aReader, aM, aSqlColumnList.ToArray());
                                aList.Add(aM);
                                break;
                            }
                        }
                    }
                    if (aList.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return aList[0];
                    }
                    
                }
                catch (Exception e)
                {
                    ServiceLocator.GetLogParent().Print.Error(e);
                    return null;
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion


        #region SetAddDefault 添加默认数据
        /// <summary>
        /// 添加默认数据
        /// </summary>
        /// <param name="aKey">数据库连接参数</param>
        /// <param name="aSource">原数据，做缺省处理</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MIdea aSource)
        {
            try
            {
                // A null model is ignored without logging. Otherwise SetAddDefaultBase fills the
                // defaults using the same key, and any exception it raises is logged rather than
                // thrown.
                if (aSource == null)
                {
                    return;
                }
                BIdea.SetAddDefaultBase(aKey, aSource);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion



    }
}
