using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using Bootstrap2;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 推广附加创意（攻略、短攻略、列表）的行读写：实体的列即其属性，读入经实体的 SqlSet列名 方法；
    /// 调用方持有连接与事务
    /// </summary>
    internal static class ExtendAdRows
    {
        /// <summary>
        /// 插入各行，返回插入行数（-1 为失败）
        /// </summary>
        internal static int Insert<T>(IBasic aDal, DbConnection aConn, List<T> aList)
        {
            try
            {
                int _Count = 0;
                DbCommand _Comm = aDal.GetInsertCommand(aConn);
                foreach (T _Item in aList)
                {
                    aDal.SetParameter(_Comm, _Item);
                    _Count += aDal.ExecuteNonQuery(_Comm);
                }
                return _Count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 按条件读出各行（不给列时取全部列）
        /// </summary>
        internal static List<T> GetList<T>(IBasic aDal, DbConnection aConn, List<SqlWhere> aWheres, params SqlColumn[] aColumns) where T : new()
        {
            List<T> _List = new List<T>();
            using (DbDataReader _Reader = aDal.ExecuteReader(aDal.GetSelectCommand(aConn, aWheres, null, null, aColumns)))
            {
                while (_Reader.Read())
                {
                    T _Model = new T();
                    ReaderToModel(_Reader, _Model);
                    _List.Add(_Model);
                }
            }
            return _List;
        }

        /// <summary>
        /// 读取器当前行的各列写入实体（实体没有的列略过）
        /// </summary>
        internal static void ReaderToModel(DbDataReader aReader, object aTargetModel)
        {
            for (int i = 0; i < aReader.FieldCount; i++)
            {
                MethodInfo _Set = aTargetModel.GetType().GetMethod("SqlSet" + aReader.GetName(i));
                if (_Set != null)
                {
                    _Set.Invoke(aTargetModel, new object[] { aReader.GetValue(i) });
                }
            }
        }

        /// <summary>
        /// 按重复值取单元中的一行（所给列）；没有时为 null
        /// </summary>
        internal static T GetByRepeat<T>(IBasic aDal, DBKey aKey, string aTable, long aPlanUuid, long aGroupUuid, string aRepeat, string[] aColumns) where T : new()
        {
            List<SqlWhere> _Wheres = new List<SqlWhere>
            {
                aDal.GetWhereEqual(ESqlConnectionSign.And, "Repeat", aRepeat),
                aDal.GetWhereEqual(ESqlConnectionSign.And, "PlanUUID", aPlanUuid),
                aDal.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aGroupUuid)
            };
            SqlColumn[] _Columns = aColumns.Select(c => new SqlColumn() { ColumnName = c, TableName = aTable }).ToArray();
            return GetList<T>(aDal, new Factory.DBHelper(aKey).Conn, _Wheres, _Columns).FirstOrDefault();
        }

        /// <summary>
        /// 新增的默认值（攻略、列表、短攻略）：新UUID、无ID、各状态清空、标为新增
        /// </summary>
        internal static void SetAddDefault(DBKey aKey, dynamic aSource)
        {
            aSource.UUID = Factory.GuidFactory.GetGuid(aKey);
            aSource.ID = 0;
            aSource.ConflictsStatus = EConflictsStatus.Default;
            aSource.RepeatStatus = 0;
            aSource.OnlineStatus = EOnlineStatus.None;
            aSource.LocalStatus = string.Empty;
            aSource.Tag = ETagType.Add;
            aSource.LastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 新增行的默认值（关键词、橱窗、PC/移动短子链的 SetAddDefaultBase）：新UUID、无ID、各状态清空，标记与暂停复位；
        /// 文字、出价与地址保留调用方的值
        /// </summary>
        internal static void ResetAddDefault(DBKey aKey, dynamic aSource)
        {
            aSource.UUID = Factory.GuidFactory.GetGuid(aKey);
            aSource.ID = 0;
            aSource.LocalStatus = string.Empty;
            aSource.OnlineStatus = EOnlineStatus.None;
            aSource.RepeatStatus = 0;
            aSource.ConflictsStatus = EConflictsStatus.Default;
            aSource.Tag = ETagType.Default;
            aSource.TagBak = ETagType.Default;
            aSource.Pause = EPause.enable;
            aSource.PauseBak = EPause.enable;
            aSource.LastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 各列写入其备份列（属性名加 Bak）
        /// </summary>
        internal static void UpdateBak(object aSource)
        {
            foreach (PropertyInfo _Bak in aSource.GetType().GetProperties().Where(aProperty => aProperty.Name.EndsWith("Bak")))
            {
                PropertyInfo _Value = aSource.GetType().GetProperty(_Bak.Name.Substring(0, _Bak.Name.Length - 3));
                if (_Value != null)
                {
                    _Bak.SetValue(aSource, _Value.GetValue(aSource));
                }
            }
        }

        /// <summary>
        /// 实体某列设为所给文字的值（按属性的类型转换）
        /// </summary>
        internal static void SetValue(object aModel, string aColumn, string aValue)
        {
            PropertyInfo _Property = aModel.GetType().GetProperty(aColumn);
            Type _Type = _Property.PropertyType;
            _Property.SetValue(aModel, _Type.IsEnum ? Enum.Parse(_Type, aValue) : Convert.ChangeType(aValue, _Type));
        }

        /// <summary>
        /// 实体所给的各列按编辑改写（改了值的才写回）；有列改了时为真
        /// </summary>
        internal static bool EditColumns(object aModel, IEnumerable<string> aColumns, Func<string, WordEditResult> aEdit)
        {
            bool _Result = false;
            foreach (string _Column in aColumns ?? new List<string>())
            {
                PropertyInfo _Property = aModel.GetType().GetProperty(_Column);
                WordEditResult _Edit = aEdit((string)_Property.GetValue(aModel));
                if (_Edit.Result)
                {
                    _Property.SetValue(aModel, _Edit.NewValue);
                    _Result = true;
                }
            }
            return _Result;
        }

        /// <summary>
        /// 网址编辑（IsSkipNull 时空网址不改）；有列改了时为真
        /// </summary>
        internal static bool URLEdit(object aModel, URLEditModel aData)
        {
            return EditColumns(aModel, aData.Coloums, aUrl => aData.IsSkipNull && string.IsNullOrEmpty(aUrl) ? new URLEditResult() : URLEditHelper.URLEdit(aUrl, aData));
        }

        /// <summary>
        /// 实体的一份副本（各字段相同的新对象）
        /// </summary>
        internal static T CopyOf<T>(T aSource)
        {
            return JsonHelper.Deserialize<T>(JsonHelper.SerializeObject(aSource));
        }

        /// <summary>
        /// 一行的校验结果：已删除的行不校验；有错时为一项，记下行的UUID，列名为所给的表名（整条一并校验）
        /// </summary>
        internal static List<ValidResult> ToValid(ETagType aTag, long aUUID, string aTable, Func<ValidResult> aValidate)
        {
            List<ValidResult> _Result = new List<ValidResult>();
            if (aTag == ETagType.Delete)
            {
                return _Result;
            }
            ValidResult _Valid = aValidate();
            if (_Valid != null && _Valid.IsError)
            {
                _Valid.UUID = aUUID;
                _Valid.ColumnName = aTable;
                _Result.Add(_Valid);
            }
            return _Result;
        }

        /// <summary>
        /// 按UUID修改所给列的命令；UUID 参数 @UUID
        /// </summary>
        internal static DbCommand UpdateCommand(IBasic aDal, DbConnection aConn, params string[] aColumns)
        {
            return aDal.GetUpdateCommand(aConn, new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, "UUID", 0L) }, aColumns);
        }

        /// <summary>
        /// 按UUID删除的命令；UUID 参数 @UUID
        /// </summary>
        internal static DbCommand DeleteCommand(IBasic aDal, DbConnection aConn)
        {
            return aDal.GetDeleteCommand(aConn, new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, "UUID", 0L) });
        }

        /// <summary>
        /// 按UUID还原的命令：标签与各列取其备份列；UUID 参数 @UUID
        /// </summary>
        internal static DbCommand RestoreCommand(IBasic aDal, DbConnection aConn, string aTable, IEnumerable<string> aColumns)
        {
            List<string> _Columns = aColumns.ToList();
            string _Set = string.Join(", ", _Columns.Where(aColumn => _Columns.Contains(aColumn + "Bak")).Select(aColumn => "\"" + aColumn + "\" = \"" + aColumn + "Bak\""));
            return aDal.GetCustomCommand(aConn, "UPDATE \"" + aTable + "\" SET " + _Set + " WHERE \"UUID\" = @UUID", new DbParameter[] { new SQLiteParameter("@UUID", 0L) });
        }

        /// <summary>
        /// 复制一行为新增行的命令：新UUID、无ID、标为新增；给出计划与单元时移到其下（否则同原行）
        /// </summary>
        internal static DbCommand CopyCommand(IBasic aDal, DbConnection aConn, long aSourceUUID, long aNewUUID, long? aPlanUUID = null, long aPlanID = 0, long aGroupUUID = 0, long aGroupID = 0)
        {
            Dictionary<string, object> _Values = new Dictionary<string, object>
            {
                { "UUID", aNewUUID }, { "ID", 0L }, { "Tag", ETagType.Add }, { "TagBak", ETagType.Add }, { "LastUpdateTime", DateTime.Now }
            };
            if (aPlanUUID.HasValue)
            {
                _Values["PlanUUID"] = aPlanUUID.Value;
                _Values["PlanID"] = aPlanID;
                _Values["GroupUUID"] = aGroupUUID;
                _Values["GroupID"] = aGroupID;
            }
            return aDal.GetCopyCommand(aConn, aSourceUUID, _Values);
        }

        /// <summary>
        /// 按UUID的默认标签命令：标为修改而各有备份的列都与备份相同的行恢复为无修改；UUID 参数 @UUID
        /// </summary>
        internal static DbCommand DefaultTagCommand(IBasic aDal, DbConnection aConn, string aTable, IEnumerable<string> aColumns)
        {
            List<string> _Columns = aColumns.ToList();
            string _Same = string.Join(" AND ", _Columns.Where(aColumn => aColumn != "Tag" && _Columns.Contains(aColumn + "Bak")).Select(aColumn => "\"" + aColumn + "\" IS \"" + aColumn + "Bak\""));
            return aDal.GetCustomCommand(aConn, "UPDATE \"" + aTable + "\" SET \"Tag\" = @DefaultTag WHERE \"Tag\" = @UpdateTag AND " + _Same + " AND \"UUID\" = @UUID",
                new DbParameter[] { new SQLiteParameter("@DefaultTag", (long)ETagType.Default), new SQLiteParameter("@UpdateTag", (long)ETagType.Update), new SQLiteParameter("@UUID", 0L) });
        }

        /// <summary>
        /// 按UUID列表的默认标签命令（同上，行为所给的各行）
        /// </summary>
        internal static DbCommand DefaultTagCommand(IBasic aDal, DbConnection aConn, string aTable, IEnumerable<string> aColumns, List<long> aIndexs)
        {
            DbCommand _Comm = DefaultTagCommand(aDal, aConn, aTable, aColumns);
            _Comm.CommandText = _Comm.CommandText.Replace("\"UUID\" = @UUID", "\"UUID\" IN (" + string.Join(", ", aIndexs.Select((aIndex, i) => "@u" + i)) + ")");
            for (int i = 0; i < aIndexs.Count; i++)
            {
                aDal.SetParameter(_Comm, "u" + i, aIndexs[i]);
            }
            return _Comm;
        }

        /// <summary>
        /// 所给单元内重复值相同的未删除行 RepeatStatus 为 1，其余为 0
        /// </summary>
        internal static void RepeatValid(IBasic aDal, DbConnection aConn, string aTable, List<long> aGroupUUIDs)
        {
            try
            {
                foreach (long _Group in aGroupUUIDs)
                {
                    aDal.ExecuteNonQuery(aDal.GetCustomCommand(aConn, "UPDATE \"" + aTable + "\" SET \"RepeatStatus\" = CASE WHEN \"Tag\" <> @Delete AND EXISTS (SELECT 1 FROM \"" + aTable
                        + "\" AS o WHERE o.\"GroupUUID\" = @Group AND o.\"UUID\" <> \"" + aTable + "\".\"UUID\" AND o.\"Repeat\" = \"" + aTable + "\".\"Repeat\" AND o.\"Tag\" <> @Delete) THEN 1 ELSE 0 END WHERE \"GroupUUID\" = @Group",
                        new DbParameter[] { new SQLiteParameter("@Group", _Group), new SQLiteParameter("@Delete", (long)ETagType.Delete) }));
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
