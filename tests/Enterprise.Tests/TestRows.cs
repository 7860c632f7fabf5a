using System.Data.Common;
using Editor.DalSQLite.Basic;

namespace Enterprise.Tests
{
    /// <summary>
    /// Seeds rows for a test over the data layer's generic insert of the table's declared columns: the links' and
    /// mobile short sublinks' own inserts are hidden SQL text, and the guides', lists' and PC short sublinks' name
    /// another schema's columns, so their B-class Insert cannot store a row.
    /// </summary>
    internal static class TestRows
    {
        public static void Insert(object aDal, DbConnection aConn, params object[] aRows)
        {
            DBasic _Dal = (DBasic)aDal;
            foreach (object _Row in aRows)
            {
                DbCommand _Comm = _Dal.GetInsertCommand(aConn);
                _Dal.SetParameter(_Comm, _Row);
                _Dal.ExecuteNonQuery(_Comm);
            }
        }
    }
}
