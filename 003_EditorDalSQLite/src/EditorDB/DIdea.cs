using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Idea 的数据访问（SQLite）
    /// </summary>
    public class DIdea : DBasic, IIdea
    {
    }
}
