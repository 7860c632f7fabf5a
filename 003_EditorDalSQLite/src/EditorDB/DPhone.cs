using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Phone 的数据访问（SQLite）
    /// </summary>
    public class DPhone : DBasic, IPhone
    {
    }
}
