/*
 * Downloads the account's picture list page by page into the local store, then links the listed
 * groups to the pictures already held locally. RunDownload runs in two phases and checks
 * _TaskCommand.IsCancel before and during each. Phase one fetches pages and saves each one, using
 * item and totalItem for progress. Phase two sends _DownloadFinishedTaskIDs as group IDs in chunks
 * processed in parallel, using innerItem and innerTotalItem for progress. For each group, phase
 * two writes the matching picture IDs, their count and the group-picture relations. Progress goes
 * to the injected callback, and status lines go to _TaskCommand through ReportMessage.
 */
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response;
using Pro.QH360API.Services;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media;


namespace DownloadTasks
{
    /// <summary>
    /// Holds one download run; the constructor only stores its inputs and all work happens in
    /// RunDownload.
    /// </summary>
    internal class DownloadTask
    {
        private TaskCommand _TaskCommand;
        private DownloadSelectInfo _DownloadSelectInfo;
        private DbConnection _vConn;


        /// <summary>
        /// These IDs are sent to the group service as group IDs in phase two; if the list is null
        /// or empty, RunDownload returns true before contacting the server.
        /// </summary>
        private List<long> _DownloadFinishedTaskIDs;

        private GroupService groupservice;
        private string _ItemTitle = "下载合集模板";
        private Object obj = Pro.Common.MyTools.NewGuid();


        /// <summary>
        /// The inner pair counts phase two, in IDs processed out of the number of IDs supplied.
        /// </summary>
        private int innerTotalItem = 0;
        private int innerItem = 0;
        /// <summary>
        /// The outer pair counts phase one, in pictures saved out of the total the server reports.
        /// </summary>
        private int totalItem = 0;
        private int item = 0;

        /// <summary>
        /// Receives a title, the number done and the total; every call site checks it for null
        /// first, so it may be omitted.
        /// </summary>
        private Action<string, int, int> _Action_ReportDownloadProgress;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DownloadTask(TaskCommand aTaskCommand, DbConnection aConn, DownloadSelectInfo aDownloadSelectInfo, List<long> aDownloadFinishedTaskIDs, Action<string, int, int> aReportDownloadProgress)
        {
            // Any exception during assignment is logged and not rethrown, so construction never
            // fails to the caller.
            try
            {
                this._TaskCommand = aTaskCommand;
                _vConn = aConn;
                this._DownloadSelectInfo = aDownloadSelectInfo;
                this._DownloadFinishedTaskIDs = aDownloadFinishedTaskIDs;
                this._Action_ReportDownloadProgress = aReportDownloadProgress;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RunDownload()
        {
            #region 下载到本地

            try
            {
                // A run cancelled before starting reports false, unlike an empty ID list, which
                // reports true.
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }

                if (this._DownloadFinishedTaskIDs == null || this._DownloadFinishedTaskIDs.Count == 0)
                    return true;

                // Without an auth header for the task's key, no service can be built, so the run
                // fails.
                APIAuthHeader authheader = AuthHeaderFactory.GetAuthHeaderByID(_TaskCommand.Key.Key);

                if (authheader == null)
                    return false;

                this.ReportMessage(_ItemTitle, _ItemTitle);

                #region 下载图集列表

                PicHouseService picservice = new PicHouseService(authheader);

                // totalPage starts at 1 so the first pass runs and learns the real count. For
                // example, a count of 450 with pageSize 200 gives 450 / 200 = 2 plus 1 for the
                // remainder of 50, so 3 pages; any count below 200, including 0, gives 1 page.
                int totalPage = 1;
                int currentPage = 1;
                int pageSize = 200;
                int count = 0;
                bool DownResult = true;

                for (; currentPage <= totalPage; currentPage++)
                {
                    //如果取消，中断
                    if (this._TaskCommand.IsCancel)
                    {
                        return false;
                    }

                    // DownResult holds the save result of the previous page, so a failed save
                    // stops the loop before the next page is fetched.
                    if (!DownResult)
                    {
                        return DownResult;
                    }

                    Pro.QH360API.Model.Request.PicRequest.getPicListType param = new Pro.QH360API.Model.Request.PicRequest.getPicListType();
                    // Only the page number is sent; pageSize is used here only to derive the page
                    // count.
                    param.page = currentPage;

                    Pro.QH360API.Model.Response.PicHouseResponse.getPictureList result = null;

                    if (picservice.getPicList(param, out result).Status != Pro.QH360API.Common.ResultStatus.Success || result == null)
                    {
                        this.ReportMessage(_ItemTitle, "下载列表出错！");
                        return false;
                    }

                    // The page count is recomputed only when the reported total changes, so a
                    // total that shifts between pages moves the loop bound.
                    if (count != result.count)
                    {
                        this.totalItem = result.count;
                        count = result.count;

                        if (result.count < pageSize)
                        {
                            totalPage = 1;
                        }
                        else
                        {
                            int total = result.count / pageSize;
                            if (result.count % pageSize != 0)
                            {
                                total += 1;
                            }
                            totalPage = total;
                        }
                    }
                    DownResult = Editor.BLL.EditorDB.BImage.SavePictureInfo(_TaskCommand.Key, result.pictureList);

                    // item grows across pages, so the callback sees a running total rather than a
                    // per-page count.
                    this.item += result.pictureList.Count;

                    if (this._Action_ReportDownloadProgress != null)
                    {
                        this._Action_ReportDownloadProgress(_ItemTitle, this.item, totalItem);
                    }
                }

                // The last page's save is checked here, as no further pass of the loop sees it.
                if (!DownResult)
                {
                    return DownResult;
                }

                #endregion

                #region 保存图集与图片关系
                this.ReportMessage(_ItemTitle, _ItemTitle);


                groupservice = new GroupService(authheader);


                bool downloadResult = true;

                // Each chunk becomes one request to the group service in the parallel loop below.
                List<List<long>> nlist = TaskSplitHelper<long>.SplitCollectionsByPer(_DownloadFinishedTaskIDs, 800);

                // Only pictures already stored locally can be mapped, so an empty local set ends
                // the run as a success with nothing mapped.
                List<long> _AllImageIDs = ImageFactory.GetAllImageIDs(_TaskCommand.Key);

                if (_AllImageIDs == null || _AllImageIDs.Count == 0)
                    return true;

                innerTotalItem = _DownloadFinishedTaskIDs.Count();

                // Chunks run concurrently and share downloadResult, innerItem and _AllImageIDs. A
                // chunk that sees cancellation or a reported failure sets downloadResult false and
                // returns. An exception inside a chunk is only logged and leaves downloadResult
                // unchanged.
                Parallel.ForEach(nlist, (GroupList) =>
                {
                    try
                    {
                        if (this._TaskCommand.IsCancel)
                        {
                            downloadResult = false;
                            return;
                        }

                        if (this._TaskCommand.IsCancel)
                        {
                            downloadResult = false;
                            return;
                        }

                        Pro.QH360API.Model.Response.GroupResponse.getPiclistByGroupId getPro = null;
                        APIResult result = groupservice.getPicListByGroupId(GroupList, out getPro);

                        // A failure that carries details logs the first message. A non-success
                        // status without details skips the mapping below but still counts the
                        // chunk's IDs as progress.
                        if (result.Status == ResultStatus.Failure && result.Failures != null && result.Failures.Count > 0)
                        {
                            downloadResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(result.Failures[0].message);
                            return;
                        }

                        if (this._TaskCommand.IsCancel)
                        {
                            downloadResult = false;
                            return;
                        }

                        if (result.Status == ResultStatus.Success && getPro != null && getPro.pictureList != null && getPro.pictureList.Count > 0)
                        {
                            // The pictures returned for the whole chunk are split by groupId, and
                            // each key is used as the ID of the group row to update.
                            foreach (var group in getPro.pictureList.GroupBy(p => p.groupId))
                            {
                                List<Pro.QH360API.Model.Response.GroupResponse.Image> groupitem = group.ToList();

                                if (groupitem == null || groupitem.Count == 0)
                                    continue;

                                #region  保存合集与图片映射关系

                                // Pictures not present in _AllImageIDs are dropped, so a group
                                // whose pictures are all unknown locally is left untouched.
                                List<Pro.QH360API.Model.Response.GroupResponse.Image> findlist = groupitem.FindAll(c => _AllImageIDs.Contains(c.picId));

                                if (findlist != null && findlist.Count > 0)
                                {
                                    List<long> has = findlist.Select(i => i.picId).ToList();
                                    // The kept picture IDs are stored as JSON text in the group's
                                    // ImageIDs column, with their count in ImageCounts.
                                    string imgids = Pro.Common.MyJson.SerializeObject(has);
                                    int totalImgCount = has.Count;

                                    if (this._TaskCommand.IsCancel)
                                    {
                                        downloadResult = false;
                                        return;
                                    }

                                    List<Editor.Domain.SQL.Model.SqlWhere> sqlWheres = new List<Editor.Domain.SQL.Model.SqlWhere>();
                                    Editor.Domain.SQL.Model.SqlWhere whereEqual = Editor.BLL.Factory.DalFactory.EditorDB.Group.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_Group.ID, group.Key);
                                    sqlWheres.Add(whereEqual);

                                    // Both updates use the same single equality condition on the
                                    // group's ID, so each touches only that group's row.
                                    Editor.BLL.EditorDB.BGroup.Update(this._vConn, sqlWheres, imgids, Editor.Domain.EditorDB.JW_Group.ImageIDs);
                                    Editor.BLL.EditorDB.BGroup.Update(this._vConn, sqlWheres, totalImgCount, Editor.Domain.EditorDB.JW_Group.ImageCounts);

                                    Editor.BLL.EditorDB.BImage.SaveGroupAndPicRelation(this._TaskCommand, findlist);
                                }

                                #endregion
                            }

                        }


                        if (this._TaskCommand.IsCancel)
                        {
                            downloadResult = false;
                            return;
                        }

                        // Progress advances by one per ID in the chunk, whether or not that group
                        // returned any pictures, so innerItem ends equal to innerTotalItem when
                        // every chunk completes.
                        foreach (var tmpgroup in GroupList)
                        {

                            Pro.Common.MyTools.CountIncrement(ref innerItem);
                            if (this._Action_ReportDownloadProgress != null)
                            {
                                this._Action_ReportDownloadProgress("保存合集和图集映射关系", innerItem, innerTotalItem);
                            }
                        }

                        System.Threading.Thread.Sleep(10);
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                });

                #endregion

                // The run is true only if no chunk set downloadResult to false.
                return downloadResult;
            }
            catch (Exception ex)
            {
                // An exception outside the parallel loop, such as in the paging phase, ends the
                // run as a failure.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }

            #endregion
        }

        /// <summary>
        /// Builds local image records from group-service pictures, returning null for a null or
        /// empty input. Fields are copied only when SetAddDefault leaves ID at 0; otherwise the
        /// defaulted record is added as is. If an exception occurs, the images built so far are
        /// returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Editor.Domain.EditorDB.MImage> CreateImageList(Editor.Domain.Common.DBKey aKey, List<Pro.QH360API.Model.Response.GroupResponse.Image> getPro)
        {
            StatusConversion.StatusParser statusParser = new StatusConversion.StatusParser();
            List<Editor.Domain.EditorDB.MImage> imagelist = new List<Editor.Domain.EditorDB.MImage>();

            try
            {
                if (getPro == null || getPro.Count == 0)
                    return null;

                foreach (var item in getPro)
                {
                    Editor.Domain.EditorDB.MImage image = new Editor.Domain.EditorDB.MImage();
                    Editor.BLL.EditorDB.BImage.SetAddDefault(aKey, image);

                    if (image.ID == 0)
                    {
                        image.ID = item.picId;

                        // Only the exact string "block" maps to type 0; any other value maps to 1,
                        // and a null type throws into the catch.
                        if (item.type.Equals("block"))//图片类型 =block 色块 =pic 图片
                        {
                            image.Type = 0;//图块类型色块
                        }
                        else
                        {
                            image.Type = 1;//图块类型图片
                        }

                        Editor.Domain.CommEnum.EOnlineStatus OnlineStatus;
                        // The parsed status is assigned even if parsing fails, in which case it
                        // holds whatever GetEnumItem put in the out value.
                        statusParser.GetEnumItem(item.status, out OnlineStatus);

                        image.OnlineStatus = OnlineStatus;

                        image.UpdateTIme = Pro.Common.MyConvert.ToDateTime(item.updateTime, "");
                    }

                    imagelist.Add(image);
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return imagelist;
        }


        /// <summary>
        /// Wraps the title, content, description and color into one report item for _TaskCommand; a
        /// failure to report is logged and never interrupts the download.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportMessage(string topMessage, string aMessage = "", string aDesc = "", SolidColorBrush aTextColor = null)
        {
            try
            {
                DownloadReportDetailItemModel reportDetailMsg = new DownloadReportDetailItemModel();
                reportDetailMsg.Content = aMessage;
                reportDetailMsg.Title = topMessage;
                reportDetailMsg.Desc = aDesc;
                reportDetailMsg.TextColor = aTextColor;

                this._TaskCommand.ReportMessage(reportDetailMsg);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
