/*
 * Validates ad group names and keeps track of groups that share a name. Validate checks one name
 * for blank input and for byte length. ValidateRepeat queries the group table for non-deleted rows
 * with the same repeat tag and reports which UUIDs clash. RepeatVaild recomputes the stored
 * RepeatStatus of every non-deleted group in the given plans and writes it back through
 * BGroup.Update on the caller's connection. Each method logs an exception and returns instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System.Text;
using Bootstrap2;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;

namespace Editor.BLL.Validate
{
    public class GroupNameValidate
    {
        public static ValidResult Validate(string aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                // A null name, an empty name or a name of only whitespace gives 1020 before any
                // length check runs.
                if (string.IsNullOrEmpty(aValue) || string.IsNullOrEmpty(aValue.Trim()))
                {
                    return ErrorManager.GetValidationResult(1020);
                }
                // The length is measured on the trimmed name in bytes of Encoding.Default, so a
                // character can count for more than one byte; a 33-character ASCII name gives 33
                // bytes, which is over 32, so the result is 40402.
                string value = aValue.Trim();
                if (System.Text.Encoding.Default.GetByteCount(value) > 32)
                {
                    return ErrorManager.GetValidationResult(40402);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // Reached when all checks pass and also after a logged exception, so both cases give
            // the same no-argument result.
            return ErrorManager.GetValidationResult();
        }
            /// <summary>
        /// 同名（重复值相同）的未删除单元：aColumn 为空时查整个账户，否则只查该列等于 aValue 的单元；aUuidToAdd 中的行不算
        /// </summary>
        public static WordRepeatValidate ValidateRepeat(DBKey aKey, string aName, string aColumn, long aValue, HashSet<long> _UuidToAdd)
        {
            // The result is created before the try, so an exception returns it with its default
            // values.
            WordRepeatValidate _Result = new WordRepeatValidate();
            try
            {
                // The repeat tag is built from the lower-cased name, so names that differ only in
                // letter case map to the same tag; a null name passes null to GetRepeatTag.
                List<SqlWhere> _Wheres = new List<SqlWhere>
                {
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.Equal, ColumnName = JW_Group.Repeat, Value = MyTools.GetRepeatTag(aName == null ? null : aName.ToLower()) },
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.UnEqual, ColumnName = JW_Group.Tag, Value = (int)ETagType.Delete }
                };
                // A null column means the search covers the whole account; otherwise only rows
                // whose column equals aValue are matched.
                if (aColumn != null)
                {
                    _Wheres.Add(new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.Equal, ColumnName = aColumn, Value = aValue });
                }
                // Only the UUID column is requested, and a null list from GetList is treated as no
                // matches.
                List<MGroup> _List = BGroup.GetList(aKey, _Wheres, null, null, BGroup.GroupColumns(JW_Group.UUID)) ?? new List<MGroup>();
                // UUIDs in the exclusion set are dropped; a null set excludes nothing.
                _Result.RepeatUUIDs = _List.Select(aItem => aItem.UUID).Where(aUuid => _UuidToAdd == null || !_UuidToAdd.Contains(aUuid)).ToList();
                // Any remaining UUID, even one, marks the name as repeated.
                _Result.IsError = _Result.RepeatUUIDs.Count > 0;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return _Result;
        }

        /// <summary>
        /// 重新计算这些计划下单元的重复状态：同一计划内重复值（名称）相同的未删除单元为 1，其余为 0
        /// </summary>
        public static void RepeatVaild(DbConnection aConn, List<long> aPlanUuids)
        {
            try
            {
                // Selects non-deleted groups whose plan UUID is in aPlanUuids; repeat status is
                // worked out per plan.
                List<SqlWhere> _Wheres = new List<SqlWhere>
                {
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.Contain, ColumnName = JW_Group.PlanUUID, Values = aPlanUuids },
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.UnEqual, ColumnName = JW_Group.Tag, Value = (int)ETagType.Delete }
                };
                List<MGroup> _List = BGroup.GetList(aConn, _Wheres, null, null, BGroup.GroupColumns(JW_Group.UUID, JW_Group.PlanUUID, JW_Group.Repeat)) ?? new List<MGroup>();
                // Rows are grouped by the pair (PlanUUID, Repeat), and each UUID is flagged by
                // whether its group has more than one row. For example, if plan 7 holds three
                // groups tagged X, X and Y, both X groups are flagged true and the Y group false.
                ILookup<bool, long> _ByRepeat = _List.GroupBy(aItem => Tuple.Create(aItem.PlanUUID, aItem.Repeat))
                    .SelectMany(aGroup => aGroup.Select(aItem => new { Repeated = aGroup.Count() > 1, aItem.UUID }))
                    .ToLookup(aItem => aItem.Repeated, aItem => aItem.UUID);
                // Issues at most two batched updates, one per flag value, and skips a flag value
                // that has no UUIDs.
                foreach (bool _Repeated in new[] { true, false })
                {
                    List<long> _Uuids = _ByRepeat[_Repeated].ToList();
                    if (_Uuids.Count > 0)
                    {
                        BGroup.Update(aConn, _Uuids, _Repeated ? 1 : 0, JW_Group.RepeatStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; an update already issued for the true set
                // is not undone here.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
