using System;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Pro.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 图片库：单元挂载的图片（单元的 ImageIDs 列保存图片ID）在账户库 JW_Image 中的状态
    /// </summary>
    public static class ImageFactory
    {
        /// <summary>
        /// 取账户图片库中ID对应的图片；没有时答 null
        /// </summary>
        public static MImage GetImageState(DBKey aKey, long aID)
        {
            try
            {
                object _Value = new DBHelper(aKey).ExecuteScalar("SELECT OnlineStatus FROM JW_Image WHERE ID = @ID", "@ID", aID);
                if (_Value == null)
                {
                    return null;
                }
                return new MImage() { OnlineStatus = (EOnlineStatus)MyConvert.ToInt(_Value) };
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
