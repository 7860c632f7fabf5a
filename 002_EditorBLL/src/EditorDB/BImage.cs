using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.QH360API.Model.Response.PicHouseResponse;
using GroupResponse = Pro.QH360API.Model.Response.GroupResponse;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 图片库：平台图片库与单元所挂图片存入账户库的 JW_Image（按图片ID替换）
    /// </summary>
    public static class BImage
    {
        /// <summary>
        /// 数据访问对象，取自 DalFactory
        /// </summary>
        private static IImage imageDal = DalFactory.EditorDB.Image;

        /// <summary>
        /// 新图片的默认值：ID 为 0（待填平台的ID），图片类型，状态未知，更新时间为现在
        /// </summary>
        public static void SetAddDefault(DBKey aKey, MImage aModel)
        {
            aModel.ID = 0;
            aModel.Type = 1;
            aModel.OnlineStatus = EOnlineStatus.None;
            aModel.UpdateTIme = MyTools.CurrentDateTime();
        }

        /// <summary>
        /// 保存平台图片库的一页图片
        /// </summary>
        public static bool SavePictureInfo(DBKey aKey, List<ResponsePicture> aList)
        {
            return Save(aKey, aList, p => ToModel(aKey, p.id, p.type, p.status, p.updateTime));
        }

        /// <summary>
        /// 保存单元所挂的图片（平台按单元答出的图片及其状态）
        /// </summary>
        public static bool SaveGroupAndPicRelation(TaskCommand aTask, List<GroupResponse.Image> aList)
        {
            return Save(aTask.Key, aList, p => ToModel(aTask.Key, p.picId, p.type, p.status, p.updateTime));
        }

        private static MImage ToModel(DBKey aKey, long aID, string aType, string aStatus, string aUpdateTime)
        {
            MImage _Image = new MImage();
            SetAddDefault(aKey, _Image);
            _Image.ID = aID;
            //图片类型 block 色块(0)，其它为图片(1)
            _Image.Type = (short)("block".Equals(aType) ? 0 : 1);
            EOnlineStatus _Status;
            new StatusConversion.StatusParser().GetEnumItem(aStatus, out _Status);
            _Image.OnlineStatus = _Status;
            _Image.UpdateTIme = MyConvert.ToDateTime(aUpdateTime, "");
            return _Image;
        }

        private static bool Save<T>(DBKey aKey, List<T> aList, Func<T, MImage> aToModel)
        {
            try
            {
                if (aList == null || aList.Count == 0)
                {
                    return true;
                }
                DbCommand _Comm = imageDal.GetReplaceCommand(new DBHelper(aKey).Conn);
                foreach (MImage _Image in aList.Select(aToModel))
                {
                    imageDal.SetParameter(_Comm, _Image);
                    imageDal.ExecuteNonQuery(_Comm);
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
    }
}
