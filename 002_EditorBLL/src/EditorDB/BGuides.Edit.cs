using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Editor.BLL.Validate;
using Editor.Domain.Error;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 攻略表：本地编辑（BGuides 各片段）所用的读写
    /// </summary>
    public partial class BGuides
    {
        // 接口对象
        private static IGuides guidesDal = Factory.DalFactory.EditorDB.Guides;

        /// <summary>
        /// 插入，返回插入行数（-1 为失败）
        /// </summary>
        public static int Insert(DbConnection aConn, List<MGuides> aList)
        {
            return ExtendAdRows.Insert(guidesDal, aConn, aList);
        }

        /// <summary>
        /// 按UUID取一行（不给列时取全部列）；没有时为 null
        /// </summary>
        public static MGuides GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            return ExtendAdRows.GetList<MGuides>(guidesDal, aConn, new List<SqlWhere> { guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.UUID, aUUID) }, aColumns).FirstOrDefault();
        }

        /// <summary>
        /// 读取器的当前行写入实体（读取器中的各列）
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, MGuides aTargetModel, params SqlColumn[] aColumns)
        {
            ExtendAdRows.ReaderToModel(aReader, aTargetModel);
        }

        /// <summary>
        /// 新增的默认值：新UUID、无ID、各状态清空、标为新增
        /// </summary>
        public static void SetAddDefault(DBKey aKey, MGuides aSource)
        {
            ExtendAdRows.SetAddDefault(aKey, aSource);
        }

        /// <summary>
        /// 重复值：三个标题
        /// </summary>
        public static void UpdateRepeat(MGuides aSource)
        {
            aSource.Repeat = MyTools.GetRepeatTag(aSource.Title1, aSource.Title2, aSource.Title3);
        }

        /// <summary>
        /// 各列写入其备份列
        /// </summary>
        public static void UpdateBak(MGuides aSource)
        {
            ExtendAdRows.UpdateBak(aSource);
        }

        /// <summary>
        /// 各单元内重复的攻略（同一重复值、未删除）标为重复，其余清除
        /// </summary>
        public static void RepeatValid(DbConnection aConn, List<long> aGroupUUIDs)
        {
            ExtendAdRows.RepeatValid(guidesDal, aConn, JW_Guides.TableName, aGroupUUIDs);
        }

        /// <summary>
        /// 新增到单元：复制所给的攻略，取单元的计划与单元标识，补新增的默认值后写入，并交给表格与树
        /// </summary>
        private static void Content(DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, ref MGuides aData, ref MGroup aParent)
        {
            SetAddDefault(aKey, aData);
            aData.PlanUUID = aParent.PlanUUID;
            aData.PlanID = aParent.PlanID;
            aData.GroupUUID = aParent.UUID;
            aData.GroupID = aParent.ID;
            UpdateRepeat(aData);
            UpdateBak(aData);
            if (Insert(new DBHelper(aKey).Conn, new List<MGuides> { aData }) != 1)
            {
                throw new InvalidOperationException("guide insert");
            }
            aGridAgent.Add(EDataType.Guides, aParent.UUID, aData.UUID);
            aTreeStatus.Add(EDataType.Guides, aParent.UUID);
        }

        /// <summary>
        /// 默认表头编辑的一行：取行的单元，把所编辑的列设为所给的值
        /// </summary>
        private static void CalcContent(DBKey aKey, string aData, long aUUID, ref MGuides aModel, string[] aColumns)
        {
            MGuides _Row = GetByIndex(new DBHelper(aKey).Conn, aUUID, new SqlColumn { ColumnName = JW_Guides.GroupUUID });
            aModel.GroupUUID = _Row == null ? 0 : _Row.GroupUUID;
            ExtendAdRows.SetValue(aModel, aColumns[0], aData);
        }

        /// <summary>
        /// 复制一行到所给计划与单元下的命令：新UUID、无ID、标为新增
        /// </summary>
        private static DbCommand CopyCommand(DbConnection aConn, long aSourceUUID, long aPlanUUID, long aPlanID, long aGroupUUID, long aGroupID, long aNewUUID)
        {
            return ExtendAdRows.CopyCommand(guidesDal, aConn, aSourceUUID, aNewUUID, aPlanUUID, aPlanID, aGroupUUID, aGroupID);
        }

        /// <summary>
        /// 按UUID列表读出各行（全部列）
        /// </summary>
        private static List<MGuides> GetDataArrayByIndex(DbConnection aConn, List<long> aUUIDs)
        {
            return ExtendAdRows.GetList<MGuides>(guidesDal, aConn, new List<SqlWhere> { guidesDal.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID, aUUIDs) });
        }

        /// <summary>
        /// 剪切：各行移到所给单元下（新增的仍为新增，其它标为修改），表格与树的原单元、新单元都更新
        /// </summary>
        private static void BatchUpdateGroup(DbConnection aConn, List<MGuides> aRows, MGroup aGroup, TreeEditStatusFactory aTreeStatus, GridIndexFactory aGridAgent)
        {
            foreach (MGuides _Row in aRows)
            {
                aTreeStatus.Add(EDataType.Guides, _Row.GroupUUID);
                aGridAgent.Delete(EDataType.Guides, _Row.UUID);
                _Row.PlanUUID = aGroup.PlanUUID;
                _Row.PlanID = aGroup.PlanID;
                _Row.GroupUUID = aGroup.UUID;
                _Row.GroupID = aGroup.ID;
                _Row.Tag = BGroup.EditedTag(_Row.Tag);
                _Row.LastUpdateTime = DateTime.Now;
                aGridAgent.Add(EDataType.Guides, aGroup.UUID, _Row.UUID);
            }
            Write(aConn, new List<string> { JW_Guides.PlanUUID, JW_Guides.PlanID, JW_Guides.GroupUUID, JW_Guides.GroupID, JW_Guides.Tag, JW_Guides.LastUpdateTime }, aRows, aTreeStatus);
        }

        /// <summary>
        /// 各行按UUID写入所给的列，其单元交给树；返回写入行数
        /// </summary>
        private static int Write(DbConnection aConn, List<string> aColumns, List<MGuides> aRows, TreeEditStatusFactory aTreeStatus)
        {
            string[] _Columns = aColumns.Distinct().ToArray();
            DbCommand _Comm = ExtendAdRows.UpdateCommand(guidesDal, aConn, _Columns);
            int _Count = 0;
            foreach (MGuides _Row in aRows)
            {
                guidesDal.SetParameter(_Comm, _Row, _Columns);
                guidesDal.SetParameter(_Comm, JW_Guides.UUID, _Row.UUID);
                _Count += guidesDal.ExecuteNonQuery(_Comm);
                aTreeStatus.Add(EDataType.Guides, _Row.GroupUUID);
            }
            return _Count;
        }

        /// <summary>
        /// 网址编辑：所编辑的各网址列按编辑方式改写（IsSkipNull 时空的不改），行标为修改（新增的仍为新增）
        /// </summary>
        private static void SetURL(MGuides aModel, URLEditModel aData)
        {
            URLEditFun(aModel, aData);
            aModel.Tag = BGroup.EditedTag(aModel.Tag);
        }

        /// <summary>
        /// 网址编辑（IsSkipNull 时空网址不改）；有列改了时为真
        /// </summary>
        private static bool URLEditFun(MGuides aSource, URLEditModel aData)
        {
            return ExtendAdRows.URLEdit(aSource, aData);
        }

        /// <summary>
        /// 追踪模板套用到模板所选的网址列；有列改了时为真
        /// </summary>
        public static bool URLTrackFun(MGuides aSource, MConditionTemplate aModel)
        {
            return ExtendAdRows.EditColumns(aSource, aModel.URLModel.Coloums, aUrl => URLEditHelper.URLEditHttp(aUrl, aModel));
        }

        /// <summary>
        /// 文字替换；有列改了时为真
        /// </summary>
        private static bool WordReplaceFun(MGuides aSource, Regex aRegex, WordReplaceEditModel aData)
        {
            return ExtendAdRows.EditColumns(aSource, aData.Coloums, aText => WordEditHelper.WordEditReplace(aText, aData.ReplaceString, aRegex));
        }

        /// <summary>
        /// 校验一行（GuidesValidate）；有错时为一项，列名为攻略表（整条攻略一并校验）
        /// </summary>
        public static List<ValidResult> ToValid(DBKey aKey, MGuides aItem)
        {
            return aItem == null ? new List<ValidResult>() : ExtendAdRows.ToValid(aItem.Tag, aItem.UUID, JW_Guides.TableName, () => GuidesValidate.Validate(aKey, aItem));
        }

        /// <summary>
        /// 本地状态中攻略校验的错误项（ToValid 所记的列）
        /// </summary>
        private sealed class ColumnFilterCache
        {
            public static readonly ColumnFilterCache Instance = new ColumnFilterCache();
            public static Predicate<LocalStatusModel> ColumnFilterThirteen;
            public static Predicate<LocalStatusModel> ColumnFilterFourteen;

            internal bool MatchColumnThree(LocalStatusModel e) { return e.ColumnName == JW_Guides.TableName; }
            internal bool MatchColumnFour(LocalStatusModel e) { return e.ColumnName == JW_Guides.TableName; }
            internal bool MatchColumnFive(LocalStatusModel e) { return e.ColumnName == JW_Guides.TableName; }
            internal bool MatchColumnSix(LocalStatusModel e) { return e.ColumnName == JW_Guides.TableName; }
            internal bool MatchColumnThirteen(LocalStatusModel e) { return e.ColumnName == JW_Guides.TableName; }
            internal bool MatchColumnFourteen(LocalStatusModel e) { return e.ColumnName == JW_Guides.TableName; }
        }

        /// <summary>
        /// 按UUID的默认标签命令：标为修改而各列都与备份相同的行恢复为无修改；UUID 参数 @UUID
        /// </summary>
        private static DbCommand DefaultTagCommand(DbConnection aConn)
        {
            return ExtendAdRows.DefaultTagCommand(guidesDal, aConn, JW_Guides.TableName, typeof(JW_Guides).GetFields().Select(aField => (string)aField.GetValue(null)));
        }

        /// <summary>
        /// 按UUID列表的默认标签命令（同 DefaultTagCommand，行为所给的各行）
        /// </summary>
        private static DbCommand DefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            return ExtendAdRows.DefaultTagCommand(guidesDal, aConn, JW_Guides.TableName, typeof(JW_Guides).GetFields().Select(aField => (string)aField.GetValue(null)), aIndexs);
        }

        /// <summary>
        /// 单元内冲突标记的清除命令：单元（参数 @ParentUuid）下各行的 ConflictsStatus 为 0
        /// </summary>
        private static DbCommand ConflictValidCommand(DbConnection aConn)
        {
            DbCommand _Comm = ExtendAdRows.UpdateCommand(guidesDal, aConn, JW_Guides.ConflictsStatus);
            _Comm.CommandText = _Comm.CommandText.Replace("\"UUID\" = @UUID", "\"GroupUUID\" = @ParentUuid");
            guidesDal.SetParameter(_Comm, JW_Guides.ConflictsStatus, 0);
            return _Comm;
        }

        private sealed partial class GuideOrderComparer
        {
            /// <summary>
            /// 各攻略UUID的排列位置
            /// </summary>
            public Dictionary<long, int> dicpost = new Dictionary<long, int>();
        }

        /// <summary>
        /// 一次批量编辑的共用状态（BGuides.TrackUrlRows 的追踪网址编辑）
        /// </summary>
        private sealed class GuideUpdateContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public MConditionTemplate aTemplate;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        private sealed partial class GuideUpdateState
        {
            public bool _TaskResult = true;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DateTime _UpdateTime;
            public GuideUpdateContext Owner;
        }

        /// <summary>
        /// 攻略的一份副本
        /// </summary>
        private static MGuides CopyOf(MGuides aSource)
        {
            return ExtendAdRows.CopyOf(aSource);
        }
    }
}
