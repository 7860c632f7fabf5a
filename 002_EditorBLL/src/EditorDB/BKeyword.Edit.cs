using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 关键词表：批量编辑（BKeyword 各片段）所用的按 UUID 读写。
    /// 关键词自己的列按声明的列名直接读（ReaderToModel 的列名是隐藏字符串）
    /// </summary>
    public partial class BKeyword
    {
        /// <summary>
        /// 关键词表的列
        /// </summary>
        public static SqlColumn[] KeywordColumns(params string[] aNames)
        {
            return aNames.Select(aName => new SqlColumn { ColumnName = aName, TableName = JW_Keyword.TableName }).ToArray();
        }

        /// <summary>
        /// 按UUID读出各行的给定列（列名到值）
        /// </summary>
        public static List<Dictionary<string, object>> ReadValues(DbConnection aConn, List<long> aUUIDs, params string[] aColumns)
        {
            List<Dictionary<string, object>> _Rows = new List<Dictionary<string, object>>();
            List<SqlWhere> _Wheres = new List<SqlWhere> { keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs) };
            BGroup.ReadRows(keywordDal, aConn, _Wheres, aReader => _Rows.Add(aColumns.ToDictionary(aColumn => aColumn, aColumn => aReader[aColumn])), KeywordColumns(aColumns));
            return _Rows;
        }

        /// <summary>
        /// 各行的一列改为该行另一列的值，返回影响行数
        /// </summary>
        private static int UpdateFromColumn(DbConnection aConn, List<long> aUUIDs, string aColumn, string aSourceColumn)
        {
            int _Count = 0;
            foreach (Dictionary<string, object> _Row in ReadValues(aConn, aUUIDs, JW_Keyword.UUID, aSourceColumn))
            {
                _Count += Update(aConn, MyConvert.ToLong(_Row[JW_Keyword.UUID]), _Row[aSourceColumn], aColumn);
            }
            return _Count;
        }

        /// <summary>
        /// 复制一行为新关键词：新UUID，计划、单元为所给的，无ID，标为新增（DBasic.GetCopyCommand）
        /// </summary>
        private static DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aPlanUUID, long aPlanID, long aGroupUUID, long aGroupID, long aNewUUID)
        {
            return keywordDal.GetCopyCommand(aConn, aSourceUUID, new Dictionary<string, object>
            {
                { JW_Keyword.UUID, aNewUUID }, { JW_Keyword.ID, 0L }, { JW_Keyword.PlanUUID, aPlanUUID }, { JW_Keyword.PlanID, aPlanID }, { JW_Keyword.GroupUUID, aGroupUUID }, { JW_Keyword.GroupID, aGroupID },
                { JW_Keyword.Tag, ETagType.Add }, { JW_Keyword.TagBak, ETagType.Add }, { JW_Keyword.LastUpdateTime, DateTime.Now }
            });
        }

        /// <summary>
        /// 按UUID读出各行的全部列，按列名填入关键词模型（表中有、模型也有的列）
        /// </summary>
        private static List<MKeyword> ReadModels(DbConnection aConn, List<long> aUUIDs)
        {
            List<MKeyword> _List = new List<MKeyword>();
            List<SqlWhere> _Wheres = new List<SqlWhere> { keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs) };
            BGroup.ReadRows(keywordDal, aConn, _Wheres, aReader =>
            {
                MKeyword _Item = new MKeyword();
                for (int i = 0; i < aReader.FieldCount; i++)
                {
                    PropertyInfo _Property = typeof(MKeyword).GetProperty(aReader.GetName(i));
                    if (_Property != null && !aReader.IsDBNull(i))
                    {
                        Type _Type = _Property.PropertyType;
                        _Property.SetValue(_Item, _Type.IsEnum ? Enum.ToObject(_Type, MyConvert.ToInt(aReader[i])) : _Type == typeof(DateTime) ? MyConvert.ToDateTime(aReader[i]) : Convert.ChangeType(aReader[i], _Type));
                    }
                }
                _List.Add(_Item);
            });
            return _List;
        }

        /// <summary>
        /// 行加锁：编辑都在持有库写锁的事务中进行，行不会被别的写入占用；返回行是否被占用
        /// </summary>
        private static bool LoclRow(MKeyword aItem, string[] aColumns)
        {
            return false;
        }

        /// <summary>
        /// 调价：出价取编辑给出的价格
        /// </summary>
        private static void IntValue(MKeyword aItem, PriceEditModel aData)
        {
            aItem.Price = aData.Price;
        }

        /// <summary>
        /// 写入编辑过的行：所给各列，行标为修改（新增、删除的行不变），记下修改时间，改了关键词时重算重复值；
        /// 行的单元记入树的编辑状态（与要做重复检查的单元）
        /// </summary>
        private static void EditRows(DbConnection aConn, List<MKeyword> aList, string[] aColumns, TreeEditStatusFactory aTreeStatus, ConcurrentDictionary<long, long> aParentDic)
        {
            DateTime _Time = DateTime.Now;
            string[] _Columns = aColumns.Concat(new[] { JW_Keyword.Tag, JW_Keyword.LastUpdateTime }).Distinct().ToArray();
            foreach (MKeyword _Item in aList)
            {
                _Item.Tag = _Item.Tag == ETagType.Delete ? _Item.Tag : BGroup.EditedTag(_Item.Tag);
                _Item.LastUpdateTime = _Time;
                UpdateRepeat(_Item);
                Update(aConn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, _Item.UUID) }, new List<MKeyword> { _Item }, _Columns);
                aTreeStatus.Add(EDataType.Keyword, _Item.GroupUUID);
                if (aParentDic != null)
                {
                    aParentDic[_Item.GroupUUID] = _Item.GroupUUID;
                }
            }
        }

        /// <summary>
        /// 各列写入其备份列
        /// </summary>
        public static void UpdateBak(MKeyword aSource)
        {
            if (aSource == null)
                return;
            aSource.TagBak = aSource.Tag;
            aSource.PauseBak = aSource.Pause;
            aSource.RepeatBak = aSource.Repeat;
            aSource.WordBak = aSource.Word;
            aSource.WordLengthBak = aSource.WordLength;
            aSource.PinYinBak = aSource.PinYin;
            aSource.PriceBak = aSource.Price;
            aSource.VisitUrlBak = aSource.VisitUrl;
            aSource.MatchTypeBak = aSource.MatchType;
            aSource.MobileVisitUrlBak = aSource.MobileVisitUrl;
        }

        /// <summary>
        /// 一个值在某列的校验：有错时为该列的本地错误，否则为 null
        /// </summary>
        private static LocalStatusModel ErrorCheck(DBKey aKey, string aColumn, string aData)
        {
            MKeyword _Item = new MKeyword();
            typeof(MKeyword).GetProperty(aColumn).SetValue(_Item, aData);
            ValidResult _Result = KeywordValidate.TreeNode(aKey, _Item, aColumn);
            return _Result.IsError ? new LocalStatusModel { ColumnName = aColumn, ErrorCode = _Result.ErrorCode, ErrorInfo = _Result.Message } : null;
        }

        /// <summary>
        /// 批量编辑结束：成功时提交数据库与树的编辑状态，否则回滚；放开写锁
        /// </summary>
        private static void CloseConnection(DBHelper aDBHelper, TreeEditStatusFactory aTreeStatus, bool aCommit)
        {
            try
            {
                if (aCommit)
                {
                    aDBHelper.Commit();
                    aTreeStatus.Commit();
                }
                else
                {
                    aDBHelper.Rollback();
                }
            }
            finally
            {
                aDBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 任务进度加一并报告
        /// </summary>
        private static void InTaskCount(TaskCommand aComm, int aTotal, ref int aCurrent)
        {
            MyTools.CountIncrement(ref aCurrent);
            aComm.ReportValue(aCurrent, aTotal);
        }

        /// <summary>
        /// 编辑记录：改过的列中有 Tag 时行标为修改（新增、删除的行不变），有 LastUpdateTime 时记下修改时间，
        /// 有 Word 时重算重复值与字节长度
        /// </summary>
        private static void MarkEdited(DbConnection aConn, List<long> aUUIDs, string[] aUpdateColumns, DateTime aTime)
        {
            foreach (Dictionary<string, object> _Row in ReadValues(aConn, aUUIDs, JW_Keyword.UUID, JW_Keyword.Tag, JW_Keyword.Word))
            {
                MKeyword _Item = new MKeyword { UUID = MyConvert.ToLong(_Row[JW_Keyword.UUID]), Tag = (ETagType)MyConvert.ToInt(_Row[JW_Keyword.Tag]), Word = _Row[JW_Keyword.Word] as string, LastUpdateTime = aTime };
                List<string> _Columns = new List<string>();
                if (aUpdateColumns.Contains(JW_Keyword.Tag) && _Item.Tag != ETagType.Delete)
                {
                    _Item.Tag = BGroup.EditedTag(_Item.Tag);
                    _Columns.Add(JW_Keyword.Tag);
                }
                if (aUpdateColumns.Contains(JW_Keyword.LastUpdateTime))
                {
                    _Columns.Add(JW_Keyword.LastUpdateTime);
                }
                if (NeedRepeat(aUpdateColumns.ToList()))
                {
                    UpdateRepeat(_Item);
                    _Item.WordLength = Encoding.Default.GetByteCount(_Item.Word ?? "");
                    _Columns.AddRange(new[] { JW_Keyword.Repeat, JW_Keyword.WordLength });
                }
                if (_Columns.Count > 0)
                {
                    Update(aConn, new List<SqlWhere> { keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, _Item.UUID) }, new List<MKeyword> { _Item }, _Columns.ToArray());
                }
            }
        }

        /// <summary>
        /// 行的本地校验状态：给了校验列时换掉该列原有的错误（aError 为空即去掉）；行的单元记入树的编辑状态
        /// </summary>
        private static void SaveEditStatus(DbConnection aConn, TreeEditStatusFactory aTreeStatus, long aUUID, string aValidColumn = null, LocalStatusModel aError = null)
        {
            foreach (Dictionary<string, object> _Row in ReadValues(aConn, new List<long> { aUUID }, JW_Keyword.GroupUUID, JW_Keyword.LocalStatus))
            {
                if (aValidColumn != null)
                {
                    List<LocalStatusModel> _List = JsonHelper.Deserialize<List<LocalStatusModel>>(_Row[JW_Keyword.LocalStatus] as string) ?? new List<LocalStatusModel>();
                    _List.RemoveAll(aItem => aItem.ColumnName == aValidColumn);
                    if (aError != null)
                    {
                        _List.Add(aError);
                    }
                    Update(aConn, aUUID, _List.Count == 0 ? "" : JsonHelper.SerializeObject(_List), JW_Keyword.LocalStatus);
                }
                aTreeStatus.Add(EDataType.Keyword, MyConvert.ToLong(_Row[JW_Keyword.GroupUUID]));
            }
        }
    }
}
