using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB.Command.EditorDB
{
    /// <summary>
    /// 升到 30.10.09.701.20180906.0：单元挂图片的列（图片ID、图片数、PC/移动图片数、成功/失败数）与图片库表 JW_Image，
    /// 创意表格与图片下载读写它们（代码中看不出图片是哪个版本加的，放在此版本）
    /// </summary>
    public class EditorDB_20180906 : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            List<string> commands = new List<string>();
            commands.Add("ALTER TABLE JW_Group ADD COLUMN " + JW_Group.ImageIDs + " TEXT");
            foreach (string column in new string[] { JW_Group.ImageCounts, JW_Group.ImagePCCount, JW_Group.ImageMobileCount, JW_Group.ImageSucced, JW_Group.ImageFailed })
            {
                commands.Add("ALTER TABLE JW_Group ADD COLUMN " + column + " INTEGER");
            }
            commands.Add("CREATE TABLE IF NOT EXISTS JW_Image (ID INTEGER PRIMARY KEY, Type INTEGER, OnlineStatus INTEGER, UpdateTIme DATETIME)");
            return commands;
        }
    }
}
