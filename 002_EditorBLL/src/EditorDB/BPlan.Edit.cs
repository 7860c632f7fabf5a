using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划的本地编辑（BPlan.ValidBudgetSchedule、BPlan.EditSettings、BPlan.NameNegativeAddRestore、BPlan.DeleteWordPaste、BPlan.PasteCopyCut）所用的按 UUID 修改
    /// </summary>
    public partial class BPlan
    {
        /// <summary>
        /// 按UUID修改一行的若干列，返回影响行数
        /// </summary>
        public static int Update(DbConnection aConn, long aIndex, SqlUpdateGroup aUpdate)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, aIndex) };
            DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, _Wheres, aUpdate.Column);
            for (int i = 0; i < aUpdate.Column.Length; i++)
            {
                PlanDal.SetParameter(_Comm, aUpdate.Column[i], aUpdate.Value[i]);
            }
            return PlanDal.ExecuteNonQuery(_Comm);
        }

        /// <summary>
        /// 重复性检测
        /// </summary>
        /// <param name="aConn"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn)
        {
            try
            {
                if (Domain.Config.EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                // The duplicate check is done entirely by the command PlanDal builds; this method
                // only runs it and ignores the affected-row count.
                DbCommand command = PlanDal.GetRepeatValidCommand(aConn);
                PlanDal.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 检测是否需要更新Repeat
        /// </summary>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            try
            {
                // Only a change to the name affects the repeat tag, so an empty or null column
                // list never triggers a repeat update.
                if (aColumns == null || aColumns.Count == 0)
                {
                    return false;
                }
                if (aColumns.Contains(JW_Plan.Name))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // On an exception this returns true, so the repeat tag is recomputed rather than
                // left possibly stale.
                return true;
            }
        }

        /// <summary>
        /// 在给定连接上按UUID列表查询（不给列时取全部列）
        /// </summary>
        public static List<MPlan> GetList(DbConnection aConn, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs) };
            return GetList(aConn, _Wheres, null, null, aColumns);
        }

        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数（-1 为失败）
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MPlan aItem, params string[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, aItem.UUID) };
            return Update(aConn, _Wheres, new List<MPlan> { aItem }, aColumns);
        }

        /// <summary>
        /// 计划是否可编辑：已删除的计划不再编辑
        /// </summary>
        private static bool NeedDeal(ETagType aTag)
        {
            return aTag != ETagType.Delete;
        }

        /// <summary>
        /// 一次修改的列与值（预算、排期编辑逐行清空后重填）
        /// </summary>
        private static Dictionary<string, object> _MapUpdate = new Dictionary<string, object>();

        /// <summary>
        /// 按条件修改 aMap 中的列为其值；改到行时为真
        /// </summary>
        private static bool GetDataExecuteNonQuery(DbConnection aConn, Dictionary<string, object> aMap, SqlWhere[] aWheres)
        {
            string[] _Columns = new List<string>(aMap.Keys).ToArray();
            DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, new List<SqlWhere>(aWheres), _Columns);
            foreach (string _Column in _Columns)
            {
                PlanDal.SetParameter(_Comm, _Column, aMap[_Column]);
            }
            return PlanDal.ExecuteNonQuery(_Comm) > 0;
        }

        /// <summary>
        /// 解析计划的投放时段文本（Schedule 列的 JSON）；不能解析时为 null
        /// </summary>
        private static List<PlanScheduleModel> GetScheduleModel(string aSchedule, bool aTimeInterval, EScheduleNeed aNeed)
        {
            return JsonHelper.Deserialize<List<PlanScheduleModel>>(aSchedule);
        }

        /// <summary>
        /// 未选地域（计划不限地域时 Regions 列为空）
        /// </summary>
        private const string unChoseArea = "";

        /// <summary>
        /// 行的本地校验状态（LocalStatus 列，LocalStatusModel 的 JSON 列表）
        /// </summary>
        private static List<LocalStatusModel> GetLocalStatusList(MPlan aPlan)
        {
            return JsonHelper.Deserialize<List<LocalStatusModel>>(aPlan.LocalStatus) ?? new List<LocalStatusModel>();
        }

        /// <summary>
        /// 行中某列的校验状态（不给列时为第一项）；没有时为 null
        /// </summary>
        private static LocalStatusModel GetLocalStatus(MPlan aPlan, string aColumn)
        {
            return GetLocalStatusList(aPlan).Find(aItem => aColumn == null || aItem.ColumnName == aColumn);
        }

        /// <summary>
        /// 去掉行中某列的校验错误
        /// </summary>
        private static void DeleteLocalStatus(MPlan aPlan, string aColumn)
        {
            List<LocalStatusModel> _List = GetLocalStatusList(aPlan);
            _List.RemoveAll(aItem => aItem.ColumnName == aColumn);
            aPlan.LocalStatus = _List.Count == 0 ? "" : JsonHelper.SerializeObject(_List);
        }

        /// <summary>
        /// 记下行中某列的校验错误（替换该列原有的）
        /// </summary>
        private static void UpdateLocalStatus(MPlan aPlan, string aColumn, ValidResult aResult)
        {
            List<LocalStatusModel> _List = GetLocalStatusList(aPlan);
            _List.RemoveAll(aItem => aItem.ColumnName == aColumn);
            _List.Add(new LocalStatusModel() { ColumnName = aColumn, ErrorCode = aResult.ErrorCode, ErrorInfo = aResult.Message });
            aPlan.LocalStatus = JsonHelper.SerializeObject(_List);
        }
    
        /// <summary>
        /// 各列写入其备份列
        /// </summary>
        public static void UpdateBak(MPlan aSource)
        {
            if (aSource == null)
                return;
            aSource.TagBak = aSource.Tag;
            aSource.PauseBak = aSource.Pause;
            aSource.RepeatBak = aSource.Repeat;
            aSource.NameBak = aSource.Name;
            aSource.PinYinBak = aSource.PinYin;
            aSource.BudgetBak = aSource.Budget;
            aSource.RegionsBak = aSource.Regions;
            aSource.SearchIntentionBak = aSource.SearchIntention;
            aSource.PreciseBak = aSource.Precise;
            aSource.ScheduleBak = aSource.Schedule;
            aSource.StartDateBak = aSource.StartDate;
            aSource.EndDateBak = aSource.EndDate;
            aSource.ExtendAdTypeBak = aSource.ExtendAdType;
            aSource.PriceRatioBak = aSource.PriceRatio;
            aSource.NegativeBak = aSource.Negative;
            aSource.ExactNegativeBak = aSource.ExactNegative;
            aSource.DeviceTypeBak = aSource.DeviceType;
        }

        /// <summary>
        /// 文字编辑所写的列：编辑的列、重复标记、本地状态、标签与修改时间
        /// </summary>
        public static List<string> WordEditColumns(WordEditModelBase aData)
        {
            var _Columns = new List<string>(aData.Coloums) { JW_Plan.Repeat, JW_Plan.LocalStatus, JW_Plan.Tag, JW_Plan.LastUpdateTime };
            return _Columns.Distinct().ToList();
        }
    }
}
