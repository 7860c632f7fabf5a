using System;
using System.Collections.Generic;
using System.Data.Common;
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

        /// <summary>
        /// 账户图片库中全部图片的ID；出错时答 null
        /// </summary>
        public static List<long> GetAllImageIDs(DBKey aKey)
        {
            try
            {
                List<long> _IDs = new List<long>();
                DbCommand _Comm = DalFactory.EditorDB.Image.GetCustomCommand(new DBHelper(aKey).Conn, "SELECT ID FROM JW_Image", null);
                using (DbDataReader _Reader = DalFactory.EditorDB.Image.ExecuteReader(_Comm))
                {
                    while (_Reader.Read())
                    {
                        _IDs.Add(_Reader.GetInt64(0));
                    }
                }
                return _IDs;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
