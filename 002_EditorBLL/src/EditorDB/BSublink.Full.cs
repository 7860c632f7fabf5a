using System;
using System.Collections.Generic;
using System.Data.Common;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        /// <summary>
        /// <para>按UUID列表查询, 联合方式并附带报表汇总数据</para>
        /// </summary>
        public static List<MSublink> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MSublink>();
                }
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    _Wheres.Add(sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs[0]));
                }
                else
                {
                    _Wheres.Add(sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs));
                }
                List<MSublink> _Result = new List<MSublink>();
                DBHelper _DB = new DBHelper(aKey);
                DbCommand _cmd = sublinkDal.GetSelectFullCommand(_DB.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, _Wheres, null, null, aColumns);
                using (DbDataReader _Reader = sublinkDal.ExecuteReader(_cmd))
                {
                    while (_Reader != null && _Reader.Read())
                    {
                        MSublink _Module = new MSublink();
                        ReaderToModel(_Reader, _Module, aColumns);
                        object _Obj = _Reader[DBName.FN_PName];
                        if (_Obj != DBNull.Value) { _Module.PName = _Obj.ToString(); }
                        _Obj = _Reader[DBName.FN_PPause];
                        if (_Obj != DBNull.Value) { _Module.PPause = (EPause)MyConvert.ToInt(_Obj); }
                        _Obj = _Reader[DBName.FN_GName];
                        if (_Obj != DBNull.Value) { _Module.GName = _Obj.ToString(); }
                        _Obj = _Reader[DBName.FN_GPause];
                        if (_Obj != DBNull.Value) { _Module.GPause = (EPause)MyConvert.ToInt(_Obj); }
                        _Obj = _Reader[DBName.FN_RImpression];
                        if (_Obj != DBNull.Value) { _Module.RImpression = MyConvert.ToLong(_Obj); }
                        _Obj = _Reader[DBName.FN_RClick];
                        if (_Obj != DBNull.Value) { _Module.RClick = MyConvert.ToLong(_Obj); }
                        _Obj = _Reader[DBName.FN_RCost];
                        if (_Obj != DBNull.Value) { _Module.RCost = MyConvert.ToDouble(_Obj); }
                        _Obj = _Reader[DBName.FN_RCpc];
                        if (_Obj != DBNull.Value) { _Module.RCpc = MyConvert.ToDouble(_Obj); }
                        _Obj = _Reader[DBName.FN_RCtr];
                        if (_Obj != DBNull.Value) { _Module.RCtr = MyConvert.ToDouble(_Obj); }
                        _Module.SetViewValue(); //设置详细Column的视图值
                        _Result.Add(_Module);
                    }
                }
                return _Result;
            }
            catch (Exception _Exception)
            {
                ServiceLocator.GetLogParent().Print.Error(_Exception);
                return null;
            }
        }
    }
}
