/*
 * Pulls picture data from a remote picture service for one task and writes it into the local
 * database, through two independent entry points. RunGroupDownload requests pictures for the group
 * IDs in parallel chunks, keeps only pictures whose IDs are already stored locally, and writes
 * each group's picture IDs and success and failure counts to its row. DownLoadPicture pages
 * through the whole picture library and saves each page. Both look up the auth header from the
 * command's key, check the command's cancel flag between steps, report progress through the
 * optional callback, and log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media;
using Editor.Domain.Common;
using Editor.Domain.ConstDefine;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.SQL.Enum;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Model.Request.GroupRequest;
using Pro.QH360API.Model.Response.GroupResponse;
using System.Data.Common;
using System.Data;
using Pro.QH360API.Model.Request.PicRequest;
using Pro.QH360API.Model.Response.PicHouseResponse;
using Pro.QH360API.Model.Request.KeywordRequest;
using Pro.QH360API.Model.Response.KeywordResponse;
using Editor.Domain.Common.Download;
namespace ImageDownload
{
    /// <summary>
    /// 下载链接组的方式，采用Table + Threads 进行多线程处理
    /// </summary>
    class ImageGroupDownloader
    {
        #region 属性
        /// <summary>
        /// Supplies the cancel flag, the key used for the auth header and local image lookups, and
        /// the target that receives report items.
        /// </summary>
        private TaskCommand command;
        private DownloadSelectInfo DownloadSelectInfo;
        /// <summary>
        /// Connection passed to every group row update in RunGroupDownload.
        /// </summary>
        private DbConnection con;
        private List<long> GroupIDs;
        /// <summary>
        /// Created in RunGroupDownload once an auth header is found, and shared by all parallel
        /// chunks.
        /// </summary>
        private GroupService agp;
        #endregion
     
        #region 变量
        /// <summary>
        /// Report category that DownLoadPicture uses for its progress count and status messages.
        /// </summary>
        private string keyImage = SystemExtraUI.DownloadImageKey;
        private object tid;
        /// <summary>
        /// Set to the number of group IDs at the start of RunGroupDownload.
        /// </summary>
        private int imagecount = 0;//图片组数量
        /// <summary>
        /// Running total of library pictures handled by DownLoadPicture, sent through the callback
        /// after each page.
        /// </summary>
        private int finishedCount = 0;
        /// <summary>
        /// Shared by the parallel chunks and incremented by reference through
        /// MyTools.CountIncrement, once per group ID processed.
        /// </summary>
        private int dowBackCount = 0;//解析返回记录数
        /// <summary>
        /// Holds the latest total that the picture service reported in DownLoadPicture.
        /// </summary>
        private int TotalCountBack = 0;//总记录数
        /// <summary>
        /// Optional progress callback that takes a category key and a count; every call site checks
        /// it for null first.
        /// </summary>
        private Action<string, int> _ReportMessge;
        #endregion


        /// <summary>
        /// Stores the task command, connection, selection info, group IDs and progress callback for
        /// later calls to the download methods.
        /// </summary>
        internal ImageGroupDownloader(TaskCommand c, DbConnection d, DownloadSelectInfo e, List<long> g, Action<string, int> m)
        {
            tid = MyTools.NewGuid();
            try
            {
                this.command = c;
                this.con = d;
                this.DownloadSelectInfo = e;
                this.GroupIDs = g;
                this._ReportMessge = m;

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 导出-关键词
        /// <summary>
        /// Returns true when there is nothing to do, meaning no group IDs or no locally stored
        /// image IDs. Returns false on cancellation, on a missing auth header, on a chunk whose
        /// service call lists failures, or on an exception outside the parallel loop; otherwise
        /// returns true.
        /// </summary>
        public bool RunGroupDownload()
        {
            try
            {
                bool downloadResult = true;
                if (command.IsCancel == true) { return false; }
                if (GroupIDs == null || GroupIDs.Count == 0) { return true; }
                var authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(command.Key.Key);
                if (authHeader == null) { return false; }
                agp = new GroupService(authHeader);

                #region 第二步: 取得Group相关的数据
                var _groupThreadCount = 800;
                // TaskSplitHelper splits the group IDs using a size of 800, and each resulting
                // list becomes one parallel iteration and one service request.
                var _ListGroupList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, _groupThreadCount);

                imagecount = GroupIDs.Count();

                //查询处如果本地的图片组
                var _AllImageIDs = Editor.BLL.Factory.ImageFactory.GetAllImageIDs(command.Key);
                if (_AllImageIDs == null || _AllImageIDs.Count == 0) { return true;}


                //分块请求
                Parallel.ForEach(_ListGroupList, (GroupList) =>
                {

                    try
                    {
                        if (command.IsCancel == true)
                        {
                            downloadResult = false;
                            return;
                        }
                        if (command.IsCancel == true)
                        {
                            downloadResult = false;
                            return;
                        }

                        //得到图片列表
                        getPiclistByGroupId _getPiclistByGroupIdItem = null;
                        // One request fetches the pictures for every group ID in the chunk.
                        var _res = agp.getPicListByGroupId(GroupList, out _getPiclistByGroupIdItem);
                        // A failure status with no listed failures does not return here; it still
                        // skips the write block below, because that block requires Success, and
                        // the chunk's IDs are still counted.
                        if (_res.Status == ResultStatus.Failure && _res.Failures != null && _res.Failures.Count > 0)
                        {//查询失败
                            downloadResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_res.Failures[0].message);
                            return;
                        }
                        if (command.IsCancel == true)
                        {
                            downloadResult = false;
                            return;
                        }

                        if (_res.Status == ResultStatus.Success && _getPiclistByGroupIdItem != null && _getPiclistByGroupIdItem.pictureList != null && _getPiclistByGroupIdItem.pictureList.Count > 0)
                        {
                            // The returned pictures are regrouped by groupId so that each group
                            // row is updated once.
                            foreach (var itemPic in _getPiclistByGroupIdItem.pictureList.GroupBy(group => group.groupId))
                            {
                                List<Image> GroupRelation = itemPic.ToList();
                                if (GroupRelation == null || GroupRelation.Count == 0) { continue; }
                                //是否属于同一个账户
                                List<Image> GroupRelationObj = GroupRelation.FindAll((Image eo) => { return _AllImageIDs.Contains(eo.picId); });
                                if (GroupRelationObj == null || GroupRelationObj.Count == 0) { continue; }

                                //统计图片数量
                                var _piclist = GroupRelationObj.Select(m=>m.picId).ToList();
                                // The kept picture IDs are stored on the group row as a JSON
                                // array.
                                var _str = MyJson.SerializeObject(_piclist);


                                var _realcount = _piclist.Count;
                                // Worked example: 5 kept pictures, of which 3 have type "success",
                                // give ImageCounts 5, ImageSucced 3 and ImageFailed 2. The
                                // comparison is exact and case-sensitive, and any other type
                                // counts as failed.
                                var _Succed = GroupRelationObj.FindAll(s => s.type.Equals("success")).Count;
                                var _Failed = _realcount - _Succed;
                                if (command.IsCancel == true)
                                {
                                    downloadResult = false;
                                    return;
                                }
                                var _whereList = new List<SqlWhere>();
                                // All four updates share this filter, which matches the group row
                                // whose ID is the grouped key.
                                SqlWhere _where = Editor.BLL.Factory.DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_Group.ID, itemPic.Key);
                                _whereList.Add(_where);
                                Editor.BLL.EditorDB.BGroup.Update(con, _whereList, _str, Editor.Domain.EditorDB.JW_Group.ImageIDs);
                                Editor.BLL.EditorDB.BGroup.Update(con, _whereList, _realcount, Editor.Domain.EditorDB.JW_Group.ImageCounts);
                                Editor.BLL.EditorDB.BGroup.Update(con, _whereList, _Succed, Editor.Domain.EditorDB.JW_Group.ImageSucced);
                                Editor.BLL.EditorDB.BGroup.Update(con, _whereList, _Failed, Editor.Domain.EditorDB.JW_Group.ImageFailed);
                                // After the row updates, the picture-to-group relations for the
                                // kept pictures are saved under the command.
                                Editor.BLL.EditorDB.BImage.SaveGroupAndPicRelation(command, GroupRelationObj);
                            }
                        }

                        if (command.IsCancel == true)
                        {
                            downloadResult = false;
                            return;
                        }
                        // Progress advances by one for each group ID in the chunk, even when that
                        // group returned no pictures, so the count tracks IDs sent rather than
                        // rows written; it is reported under DesignImageKey.
                        foreach (var eo in GroupList)
                        {
                            //记录数+1
                            MyTools.CountIncrement(ref dowBackCount);

                            if (this._ReportMessge != null)
                            {
                                _ReportMessge(SystemExtraUI.DesignImageKey, dowBackCount);
                            }
                        }
                        System.Threading.Thread.Sleep(10);//不让循环线程等待时间过长
                    }
                    catch (Exception epp)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(epp);
                    }
                });


                return downloadResult;

                #endregion
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion

        #region 下载图片库
        /// <summary>
        /// Pages through the picture library until the page count derived from the service's total
        /// is reached, saving each page and reporting the running total. Returns false on
        /// cancellation, a failed page request, a failed save or an exception. It posts a
        /// completion or interruption message unless an exception occurs.
        /// </summary>
        public bool DownLoadPicture()
        {
            bool downloadResult = true;
            try
            {
                var authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(command.Key.Key);
                if (authHeader == null) { return false; }

                ReportMessage(keyImage, "开始下载图片库");
                var picHouseService = new PicHouseService(authHeader);

                int pageCount = 1;
                int page = 1;
                int pageSize = 200;
                int lastTotal = 0;
                // pageCount starts at 1, so the first page is always requested.
                for (; page <= pageCount; page++)
                {
                    if (command.IsCancel == true)
                    {
                        downloadResult = false;
                        break;
                    }
                    // A failed save on the previous page ends the loop here, because
                    // SavePictureInfo's result is stored in downloadResult.
                    if (downloadResult == false)
                    {
                        break;
                    }

                    getPictureList _List = null;
                    getPicListType myPageSizeType = new getPicListType();
                    myPageSizeType.page = page;
                    var _res2 = picHouseService.getPicList(myPageSizeType, out _List);
                    if (_res2.Status != ResultStatus.Success || _List == null)
                    {
                        downloadResult = false;
                        break;
                    }

                    //总数变化时重新计算页数
                    if (lastTotal != _List.count)
                    {
                        TotalCountBack = _List.count;
                        lastTotal = _List.count;
                        if (_List.count < pageSize)
                        {
                            pageCount = 1;
                        }
                        else
                        {
                            int _pages = _List.count / pageSize;
                            if (_List.count % pageSize != 0)
                            {
                                ++_pages;
                            }
                            pageCount = _pages;
                        }
                    }

                    downloadResult = Editor.BLL.EditorDB.BImage.SavePictureInfo(command.Key, _List.pictureList);

                    //报告内容
                    finishedCount += _List.pictureList.Count;
                    if (_ReportMessge != null)
                    {
                        _ReportMessge(keyImage, finishedCount);
                    }
                }

                if (downloadResult)
                {
                    ReportMessage(keyImage, "下载完成");
                }
                else
                {
                    //下载记录时出错或者用户取消
                    ReportMessage(keyImage, "下载已中断");
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                downloadResult = false;
            }
            return downloadResult;
        }
        #endregion

        #region 获取图片库
        /// <summary>
        /// Fetches one library page. Returns null when the request fails or throws, an empty list
        /// when the page has no pictures, and otherwise the service's own list object.
        /// </summary>
        private List<ResponsePicture> GetImgLibrary(int _page)
        {
            try
            {
                List<ResponsePicture> List = new List<ResponsePicture>();
                var authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(command.Key.Key);
                PicHouseService picHouseService = new PicHouseService(authHeader);

                getPictureList _List = null;
                getPicListType myPageSizeType = new getPicListType();
                myPageSizeType.page = _page;
                var _res2 = picHouseService.getPicList(myPageSizeType, out _List);


                if (_res2.Status != Pro.QH360API.Common.ResultStatus.Success || _List == null)
                {
                    return null;
                }

                //数据为空
                if (_List == null || _List.pictureList == null || _List.pictureList.Count == 0) {  return List; }
                List = _List.pictureList;
                return List;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("图片返回解析返回出错", ex);
                return null;
            }
        }
        #endregion

        #region 上报消息


        /// <summary>
        /// 下载上报消息
        /// </summary>
        /// <param name="keyCountChecked"></param>
        /// <param name="title"></param>
        /// <param name="desc"></param>
        /// <param name="style"></param>
        private void ReportMessage(string keyCountChecked, string title = "", string desc = "", SolidColorBrush style = null)
        {
            try
            {
                DownloadReportDetailItemModel itemTmp = new DownloadReportDetailItemModel();
                itemTmp.Content = title;//标题
                itemTmp.Title = keyCountChecked;//统计分类
                itemTmp.Desc = desc;//描述
                itemTmp.TextColor = style;//颜色
                this.command.ReportMessage(itemTmp);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
    }
}
