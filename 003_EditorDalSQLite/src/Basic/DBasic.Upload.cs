using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace Editor.DalSQLite.Basic
{
    public abstract partial class DBasic
    {
        /// <summary>
        /// 上传新增成功后写回：按 @UUID 写入线上 @ID（本表有计划、推广组ID列时一并写 @PlanID、@GroupID），
        /// 标签回到默认，各备份列取当前值。aInitialValues 只是参数初值（执行前逐行重设）
        /// </summary>
        public DbCommand GetUploadAddCommand(DbConnection aConn, params long[] aInitialValues)
        {
            DbCommand _Comm = this.NewUploadedCommand(aConn, new[] { "ID", "PlanID", "GroupID" }.Where(aColumn => _Columns.Contains(aColumn)).ToArray());
            return _Comm;
        }

        /// <summary>
        /// 上传修改成功后写回：按 @UUID 标签回到默认，各备份列取当前值
        /// </summary>
        public DbCommand GetUploadUpdateCommand(DbConnection aConn, params long[] aInitialValues)
        {
            return this.NewUploadedCommand(aConn, new string[0]);
        }

        /// <summary>
        /// 本表（计划或推广组）新增上传后，把线上 @ID 写入以 @UUID 为父的各子表的父ID列（如推广组的 PlanID、关键词的 GroupID）
        /// </summary>
        public DbCommand GetUploadUpdateChildIDCommand(DbConnection aConn, long aUUID, long aID)
        {
            string _Kind = this.GetType().Name.Substring(1);
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "UUID", aUUID);
            AddParameter(_Comm, "ID", aID);
            List<string> _Sqls = new List<string>();
            Type[] _Types;
            try
            {
                _Types = typeof(Editor.Domain.EditorDB.JW_Plan).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // 程序集中有 WPF 类型，没有 WPF 时这些类型载入失败，其余照用
                _Types = ex.Types;
            }
            foreach (Type _JW in _Types.Where(aType => aType != null && aType.Namespace == typeof(Editor.Domain.EditorDB.JW_Plan).Namespace && aType.Name.StartsWith("JW_")))
            {
                List<string> _Names = _JW.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(aField => aField.IsLiteral && aField.FieldType == typeof(string))
                    .Select(aField => (string)aField.GetRawConstantValue()).ToList();
                if (_Names.Count > 0 && _Names[0] != _TableName && _Names.Contains(_Kind + "UUID") && _Names.Contains(_Kind + "ID"))
                {
                    _Sqls.Add("UPDATE " + Quote(_Names[0]) + " SET " + Quote(_Kind + "ID") + " = @ID WHERE " + Quote(_Kind + "UUID") + " = @UUID");
                }
            }
            _Comm.CommandText = string.Join("; ", _Sqls);
            return _Comm;
        }

        private DbCommand NewUploadedCommand(DbConnection aConn, string[] aValueColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "UUID", 0L);
            foreach (string _Column in aValueColumns)
            {
                AddParameter(_Comm, _Column, 0L);
            }
            AddParameter(_Comm, "DefaultTag", (long)Domain.CommEnum.ETagType.Default);
            List<string> _Sets = aValueColumns.Select(aColumn => Quote(aColumn) + " = @" + aColumn).ToList();
            _Sets.Add("\"Tag\" = @DefaultTag");
            _Sets.AddRange(_Columns.Where(aColumn => aColumn != "Tag" && _Columns.Contains(aColumn + "Bak"))
                .Select(aColumn => Quote(aColumn + "Bak") + " = " + (aValueColumns.Contains(aColumn) ? "@" + aColumn : Quote(aColumn))));
            if (_Columns.Contains("TagBak"))
            {
                _Sets.Add("\"TagBak\" = @DefaultTag");
            }
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET " + string.Join(", ", _Sets) + " WHERE \"UUID\" = @UUID";
            return _Comm;
        }
    }
}
