/*
 * Copies group rows from source plans into target plans, then copies each group's child records
 * through eleven ParentPaste calls, one per child type, with the new group ID as their parent.
 * Every overload selects groups by PlanUUID through groupDal, maps a row into MGroup with
 * ReaderToModel, draws a new ID from GuidFactory, runs a copy command, and records the new group
 * with the grid index and tree edit status; the QH360 overloads also add a tree node. Paste and
 * the QH360 overloads run the child pastes concurrently with Parallel.Invoke, while PasteSync runs
 * them one after another. A local success flag, cleared by any failing child paste, and the
 * command's IsCancel are checked before each group, and either ends the work with false; nothing
 * here undoes rows already copied. The dictionary-driven overloads drain the dictionary they
 * receive, one source plan per pass, and report progress through ReportValue.
 */
namespace Editor.BLL.EditorDB
{
	using System;
using Bootstrap2;
	using System.Collections.Concurrent;
	using System.Data.Common;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Editor.Domain.SQL.Model;
	using Editor.Domain.SQL.Enum;
	using Editor.Domain.EditorDB;
	using Editor.Domain.Common;
	using Editor.Domain.CommEnum;
	using Editor.BLL.Factory;
	using Pro.Common;
	
	public partial class BGroup
	{
		/// <summary>
		/// 粘帖组
		/// </summary>
		/// <param name="aComm">任务命令 TaskCommand</param>
		/// <param name="aConn">数据库连接对象 DbConnection</param>
		/// <param name="aKey">安全码</param>
		/// <param name="aGridAgent">类对象</param>
		/// <param name="aTreeStatus">类对象</param>
		/// <param name="aParentUUID">所属父计划全局ID Int64</param>
		/// <returns>执行结果 Boolean</returns>
		/// <param name="aNewPlanUUID">所属父计划全局ID Int64</param>
		/// <param name="aNewPlanID">所属父计划ID Int64</param>
		public static Boolean Paste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aParentUUID, Int64 aNewPlanUUID, Int64 aNewPlanID)
		{
			// Starts true and is only ever set to false, by a child paste that returns false; it
			// is the value returned when every row has been handled.
			Boolean _TaskResult = true;
			if (aComm == null) return false;
			// The reader and every copy command run on this one connection, so it must already be
			// open; a closed connection gives false before any query runs.
			if (aConn == null || aConn.State != System.Data.ConnectionState.Open) return false;
			if (aGridAgent == null) return false;
			if (aTreeStatus == null) return false;
			// A task cancelled before the call returns false without touching the database; the
			// same check is repeated for each group row below.
			if (aComm.IsCancel) return false;
			List<SqlWhere> SelectWheres = new List<SqlWhere>();

			// Selects every group whose PlanUUID equals aParentUUID, so all groups of the source
			// plan are copied, not only the first one.
			SqlWhere SelectWhere1 = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aParentUUID);
			SelectWheres.Add(SelectWhere1);

			DbCommand SelectComm = groupDal.GetSelectCommand(aConn, SelectWheres, null, null);
			using (DbDataReader _Reader = groupDal.ExecuteReader(SelectComm))
			{
				if (_Reader != null)
				{
					while (_Reader.Read())
					{
						// A failed child paste for the previous group is seen here, before the
						// next group is copied; a failure on the last group is reported by the
						// final return instead.
						if (_TaskResult == false) return false;
						if (aComm.IsCancel) return false;
						MGroup model = new MGroup();
						BGroup.ReaderToModel(_Reader, model);
						// Each copied group gets a fresh ID drawn with aKey; the source row's own
						// UUID is kept in model.UUID so that children can be looked up under it.
						Int64 _newGuid = GuidFactory.GetGuid(aKey);
						// The copy command is built from the source group UUID, the target plan's
						// UUID and ID, and the new ID, and must run before the child pastes, which
						// are given _newGuid as their new parent.
						DbCommand InsertComm = groupDal.GetCopyCommand(aConn, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid);
						groupDal.ExecuteNonQuery(InsertComm);
						
						// The grid index is keyed by the target plan and the new group ID, while
						// the tree edit status only records that the target plan gained a group.
						aGridAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid);
						aTreeStatus.Add(EDataType.Group, aNewPlanUUID);

						// Parallel.Invoke returns only when all eleven actions have finished. Each
						// action tests the shared flag before it starts, so one that begins after
						// a failure is skipped, while ones already running go on to completion. An
						// exception thrown by a child paste comes out of Parallel.Invoke wrapped
						// in an AggregateException.
						Parallel.Invoke(
							()=>{if (_TaskResult == true && !BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;},
							()=>{if (_TaskResult == true && !BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;}
							);
					}
				}
			}
			// True only if every child paste of every group succeeded; with no matching groups, or
			// a null reader, the result is true and nothing is copied.
			return _TaskResult;
		}

		/// <summary>
		/// 同步粘帖组
		/// </summary>
		/// <param name="aComm">任务命令 TaskCommand</param>
		/// <param name="aConn">数据库连接对象 DbConnection</param>
		/// <param name="aKey">安全码</param>
		/// <param name="aGridAgent">类对象</param>
		/// <param name="aTreeStatus">类对象</param>
		/// <param name="aParentUUID">所属父计划全局ID Int64</param>
		/// <returns>执行结果 Boolean</returns>
		/// <param name="aNewPlanUUID">所属父计划全局ID Int64</param>
		/// <param name="aNewPlanID">所属父计划ID Int64</param>
		public static Boolean PasteSync(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aParentUUID, Int64 aNewPlanUUID, Int64 aNewPlanID)
		{
			// Same result rule as Paste: true unless a child paste fails or the task is cancelled.
			Boolean _TaskResult = true;
			if (aComm == null) return false;
			if (aConn == null || aConn.State != System.Data.ConnectionState.Open) return false;
			if (aGridAgent == null) return false;
			if (aTreeStatus == null) return false;
			if (aComm.IsCancel) return false;
			List<SqlWhere> SelectWheres = new List<SqlWhere>();

			SqlWhere SelectWhere1 = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aParentUUID);
			SelectWheres.Add(SelectWhere1);

			DbCommand SelectComm = groupDal.GetSelectCommand(aConn, SelectWheres, null, null);
			using (DbDataReader _Reader = groupDal.ExecuteReader(SelectComm))
			{
				if (_Reader != null)
				{
					while (_Reader.Read())
					{
						// A failure in any child paste of the previous group ends the loop here
						// with false, before the next group is copied.
						if (_TaskResult == false) return false;
						if (aComm.IsCancel) return false;
						MGroup model = new MGroup();
						BGroup.ReaderToModel(_Reader, model);
						Int64 _newGuid = GuidFactory.GetGuid(aKey);
						DbCommand InsertComm = groupDal.GetCopyCommand(aConn, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid);
						groupDal.ExecuteNonQuery(InsertComm);
						
						aGridAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid);
						aTreeStatus.Add(EDataType.Group, aNewPlanUUID);

						// The eleven child pastes run in a fixed order on the calling thread; once
						// one returns false, the flag test makes every later call in the chain a
						// no-op.
						if (_TaskResult == true && !BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;
						if (_TaskResult == true && !BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, aNewPlanUUID, aNewPlanID, _newGuid, 0)) _TaskResult = false;

					}
				}
			}
			// As in Paste, no matching groups gives true with nothing copied.
			return _TaskResult;
		}

		/// <summary>
		/// 粘帖组
		/// </summary>
		/// <param name="aComm">任务命令 TaskCommand</param>
		/// <param name="aConn">数据库连接对象 DbConnection</param>
		/// <param name="aKey">安全码</param>
		/// <param name="aGridAgent">类对象</param>
		/// <param name="aTreeAgent">类对象</param>
		/// <param name="aTreeStatus">类对象</param>
		/// <returns>执行结果 Boolean</returns>
		/// <param name="aParentDic">父集合</param>
		/// <param name="aSelectColumns">查询列</param>
		public static Boolean Paste_QH360(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, ConcurrentDictionary<Int64, Int64> aParentDic, params SqlColumn[] aSelectColumns)
		{
			// This overload takes aParentDic as a map from source plan UUID (key) to target plan
			// UUID (value) and removes every entry it processes, so the caller's dictionary is
			// empty on a normal return.
			Boolean _TaskResult = true;
			if (aComm == null) return false;
			if (aConn == null || aConn.State != System.Data.ConnectionState.Open) return false;
			if (aGridAgent == null) return false;
			if (aTreeStatus == null) return false;
			if (aComm.IsCancel) return false;
			Int32 _TaskCurrentCount = 0;
			// The total is fixed from the dictionary's size at entry; progress is counted per
			// dictionary entry, not per group row.
			Int32 _TaskTotalCount = aParentDic.Count;
			ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();

			// Loops until the dictionary is empty, or until a failure or cancellation returns
			// early.
			while (true)
			{
				if (!_TaskResult) return _TaskResult;
				if (aComm.IsCancel) return false;

				List<SqlWhere> SelectWheres = new List<SqlWhere>();
				// ConcurrentDictionary gives no fixed order, so entries may be handled in any
				// order. Once it is empty, FirstOrDefault yields the default pair with key 0.
				KeyValuePair<Int64, Int64> _Pair = aParentDic.FirstOrDefault();
				Int64 _PairValue;
				// When the dictionary is empty, removing key 0 fails and the loop ends; the
				// removed value itself is not used, _Pair already holds it.
				if (aParentDic.TryRemove(_Pair.Key, out _PairValue) == false) break;
				// Entries with a key or value of zero or less are dropped without a query but
				// still counted. Example: {101→900, 0→5, 102→901} reports 1/3, 2/3 and 3/3, and
				// only plans 101 and 102 are copied.
				if (_Pair.Key <= 0 || _Pair.Value <= 0)
				{
					MyTools.CountIncrement(ref _TaskCurrentCount);
					aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
					continue;
				}
				SqlWhere SelectWhere1 = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, _Pair.Key);
				SelectWheres.Add(SelectWhere1);
				// aSelectColumns limits the columns fetched, and the same columns are passed to
				// ReaderToModel so the model is filled from exactly those fields.
				DbCommand SelectComm = groupDal.GetSelectCommand(aConn, SelectWheres, null, null, aSelectColumns);
				using (DbDataReader _Reader = groupDal.ExecuteReader(SelectComm))
				{
					if (_Reader != null)
					{
						// Only the first group row returned for each source plan is read and
						// copied; any further rows for that plan are not visited.
						if (_Reader.Read())
						{
							if (!_TaskResult) return false;
							if (aComm.IsCancel) return false;
							MGroup model = new MGroup();
							BGroup.ReaderToModel(_Reader, model, aSelectColumns);
							Int64 _newGuid = GuidFactory.GetGuid(aKey);
							// The target plan UUID from the dictionary value is passed both as
							// plan UUID and as plan ID to the copy command.
							DbCommand InsertComm = groupDal.GetCopyCommand(aConn, model.UUID, _Pair.Value, _Pair.Value, _newGuid);
							groupDal.ExecuteNonQuery(InsertComm);
							aGridAgent.Add(EDataType.Group, _Pair.Value, _newGuid);
							// The tree node is added under the target plan with the new group ID,
							// the source group's name, and EPause.enable.
							aTreeAgent.Add(EDataType.Group, _Pair.Value, _newGuid, 0, model.Name, EPause.enable);
							// Child pastes receive 0 as the plan ID and the dictionary value as
							// the plan UUID, with _newGuid as their new parent; the flag rule is
							// the same as in Paste.
							Parallel.Invoke(
								()=>{if (_TaskResult == true && !BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus, CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;}
								);
							// The source plan is recorded in a local dictionary, not in aParentDic,
							// so the loop does not take it up again.
							_ParentDic[model.PlanUUID] = model.PlanUUID;
							// The tree edit status is updated only after all child pastes for this
							// group have returned.
							aTreeStatus.Add(EDataType.Group, _Pair.Value);
						}
					}
				}
				// Runs once per dictionary entry, whether or not a group row was found for that
				// source plan.
				MyTools.CountIncrement(ref _TaskCurrentCount);
				aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
			}
			// Reached only after the dictionary has been drained without a failure or
			// cancellation, so the flag is still true here.
			return _TaskResult;
		}

		/// <summary>
		/// 粘帖组
		/// </summary>
		/// <param name="aComm">任务命令 TaskCommand</param>
		/// <param name="aConn">数据库连接对象 DbConnection</param>
		/// <param name="aKey">安全码</param>
		/// <param name="aGridAgent">类对象</param>
		/// <param name="aTreeAgent">类对象</param>
		/// <param name="aTreeStatus">类对象</param>
		/// <param name="aParentUUID">父UUID</param>
		/// <param name="aParentPlan">父计划</param>
		/// <param name="aSelectColumns">查询列</param>
		/// <returns>执行结果 Boolean</returns>
		public static Boolean Paste_QH360(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, Int64 aParentUUID, MPlan aParentPlan, params SqlColumn[] aSelectColumns)
		{
			// This overload copies every group of a single source plan, aParentUUID, into
			// aParentPlan, and it is the only one that catches exceptions: any exception,
			// including an AggregateException from Parallel.Invoke, is logged and turned into
			// false.
			Boolean _TaskResult = true;
			if (aComm == null) return false;
			if (aConn == null || aConn.State != System.Data.ConnectionState.Open) return false;
			if (aGridAgent == null) return false;
			if (aTreeStatus == null) return false;
			if (aComm.IsCancel) return false;
			ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();
			Int32 _TaskCurrentCount = 0;
			Int32 _TaskTotalCount = 0;
			
			// The list holds exactly one UUID, so the contain condition selects the same rows as
			// an equality on aParentUUID.
			List<Int64> taskUuid = new List<Int64>(20);
			taskUuid.Add(aParentUUID);
			try
			{
				if (!_TaskResult) return _TaskResult;
				if (aComm.IsCancel) return false;

				List<SqlWhere> SelectWheres = new List<SqlWhere>();

				SqlWhere SelectWhere1 = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.PlanUUID, taskUuid);
				SelectWheres.Add(SelectWhere1);
				// The selected columns must include those ReaderToModel needs for UUID, PlanUUID
				// and Name, because those fields drive the copy, the tree node and the child
				// pastes.
				DbCommand SelectComm = groupDal.GetSelectCommand(aConn, SelectWheres, null, null, aSelectColumns);
				using (DbDataReader _Reader = groupDal.ExecuteReader(SelectComm))
				{
					if (_Reader != null)
					{
						// Unlike the dictionary overloads, every group row of the source plan is
						// copied.
						while (_Reader.Read())
						{
							if (!_TaskResult) return false;
							if (aComm.IsCancel) return false;
							MGroup model = new MGroup();
							BGroup.ReaderToModel(_Reader, model, aSelectColumns);
							Int64 _newGuid = GuidFactory.GetGuid(aKey);
							// Target UUID and ID both come from aParentPlan, so it must be
							// non-null; a null plan raises an exception that the catch below turns
							// into false.
							DbCommand InsertComm = groupDal.GetCopyCommand(aConn, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid);
							groupDal.ExecuteNonQuery(InsertComm);
							
							aGridAgent.Add(EDataType.Group, aParentPlan.UUID, _newGuid);
							aTreeAgent.Add(EDataType.Group, aParentPlan.UUID, _newGuid, 0, model.Name, EPause.enable);
							// The eleven child copies run concurrently with aParentPlan's UUID and
							// ID; a false from any of them stops the loop at the next row with
							// false.
							Parallel.Invoke(
								()=>{if (_TaskResult == true && !BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;}
								);
							_ParentDic[model.PlanUUID] = model.PlanUUID;
							aTreeStatus.Add(EDataType.Group, aParentPlan.UUID);
							// Progress is reported once per copied group, against a total that
							// stays 0 in this overload.
							MyTools.CountIncrement(ref _TaskCurrentCount);
							aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is logged through the service locator's log, and the method
				// reports failure instead of rethrowing.
				ServiceLocator.GetLogParent().Print.Error(ex);
				_TaskResult = false;
			}
			// False after a logged exception or a failed child paste; true if all groups of the
			// source plan were copied or none matched.
			return _TaskResult;
		}

		/// <summary>
		/// 粘帖组
		/// </summary>
		/// <param name="aComm">任务命令 TaskCommand</param>
		/// <param name="aConn">数据库连接对象 DbConnection</param>
		/// <param name="aKey">安全码</param>
		/// <param name="aGridAgent">类对象</param>
		/// <param name="aTreeAgent">类对象</param>
		/// <param name="aTreeStatus">类对象</param>
		/// <param name="aParentUUID">父UUID</param>
		/// <param name="aParentPlan">父计划</param>
		/// <param name="aPlanUUIDDic"></param>
		/// <param name="aSelectColumns">查询列</param>
		/// <returns>执行结果 Boolean</returns>
		public static Boolean Paste_QH360(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, Int64 aParentUUID, MPlan aParentPlan, ConcurrentDictionary<Int64,Int64> aPlanUUIDDic, params SqlColumn[] aSelectColumns)
		{
			// Copies the groups of every source plan listed as a key in aPlanUUIDDic into the
			// single plan aParentPlan, removing each key as it is processed; the dictionary values
			// are not read.
			Boolean _TaskResult = true;
			if (aComm == null) return false;
			if (aConn == null || aConn.State != System.Data.ConnectionState.Open) return false;
			if (aGridAgent == null) return false;
			if (aTreeStatus == null) return false;
			if (aComm.IsCancel) return false;
            // An empty or null dictionary means there is nothing to copy, which counts as success
            // rather than failure.
            if (aPlanUUIDDic == null || aPlanUUIDDic.Count <= 0) return _TaskResult;
			Int32 _TaskCurrentCount = 0;
			// The progress total is the number of source plans at entry; each pass below removes
			// one of them.
			Int32 _TaskTotalCount = aPlanUUIDDic.Count;
			ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();

			while (true)
			{
				if (!_TaskResult) return _TaskResult;
				if (aComm.IsCancel) return false;

				List<SqlWhere> SelectWheres = new List<SqlWhere>();
				// Keys are taken in no fixed order. When the dictionary is empty the default pair
				// is returned, and the removal below fails and ends the loop.
				KeyValuePair<Int64,Int64> _Pair = aPlanUUIDDic.FirstOrDefault();
				Int64 _PairValue;
				// There is no filter on key values here: every key found, including zero or
				// negative ones, is used as-is in the query.
				if (aPlanUUIDDic.TryRemove(_Pair.Key, out _PairValue) == false) break;
				SqlWhere SelectWhere1 = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, _Pair.Key);
				SelectWheres.Add(SelectWhere1);
				DbCommand SelectComm = groupDal.GetSelectCommand(aConn, SelectWheres, null, null, aSelectColumns);
				using (DbDataReader _Reader = groupDal.ExecuteReader(SelectComm))
				{
					if (_Reader != null)
					{
						// Every group of the current source plan is copied, so with two source
						// plans holding 3 and 2 groups, aParentPlan receives 5 new groups.
						while (_Reader.Read())
						{
							if (!_TaskResult) return false;
							if (aComm.IsCancel) return false;
							MGroup model = new MGroup();
							BGroup.ReaderToModel(_Reader, model, aSelectColumns);
							Int64 _newGuid = GuidFactory.GetGuid(aKey);
							// All copies, from whichever source plan, land in aParentPlan and take
							// its UUID and ID.
							DbCommand InsertComm = groupDal.GetCopyCommand(aConn, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid);
							groupDal.ExecuteNonQuery(InsertComm);

							aGridAgent.Add(EDataType.Group, aParentPlan.UUID, _newGuid);
							aTreeAgent.Add(EDataType.Group, aParentPlan.UUID, _newGuid, 0, model.Name, EPause.enable);
							Parallel.Invoke(
								()=>{if (_TaskResult == true && !BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, aParentPlan.UUID, aParentPlan.ID, _newGuid, 0)) _TaskResult = false;}
								);
							_ParentDic[model.PlanUUID] = model.PlanUUID;
							aTreeStatus.Add(EDataType.Group, aParentPlan.UUID);
						}
					}
				}
				// Counted once per source plan, after all of its groups have been copied.
				MyTools.CountIncrement(ref _TaskCurrentCount);
				aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
			}
			// True only when every source plan was drained without a child paste failing or the
			// task being cancelled.
			return _TaskResult;
		}

		/// <summary>
		/// 粘帖组
		/// </summary>
		/// <param name="aComm">任务命令 TaskCommand</param>
		/// <param name="aConn">数据库连接对象 DbConnection</param>
		/// <param name="aKey">安全码</param>
		/// <param name="aGridAgent">类对象</param>
		/// <param name="aTreeAgent">类对象</param>
		/// <param name="aTreeStatus">类对象</param>
		/// <param name="aHashSet">哈希集合</param>
		/// <param name="aParentDic">父集合</param>
		/// <param name="aSelectColumns">查询列</param>
		/// <returns>执行结果 Boolean</returns>
		public static Boolean PasteHashSet_QH360(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, HashSet<Int64> aHashSet, ConcurrentDictionary<Int64, Int64> aParentDic, params SqlColumn[] aSelectColumns)
		{
			// Works like the dictionary overload that skips non-positive keys, but without that
			// skip, and it records in aHashSet the UUID of each source group it copied.
			Boolean _TaskResult = true;
			if (aComm == null) return false;
			if (aConn == null || aConn.State != System.Data.ConnectionState.Open) return false;
			if (aGridAgent == null) return false;
			if (aTreeStatus == null) return false;
			if (aComm.IsCancel) return false;
			Int32 _TaskCurrentCount = 0;
			// The total is the entry count at call time; aParentDic is drained as the loop runs.
			Int32 _TaskTotalCount = aParentDic.Count;
			
			while (true)
			{
				if (!_TaskResult) return _TaskResult;
				if (aComm.IsCancel) return false;

				List<SqlWhere> SelectWheres = new List<SqlWhere>();
				// Entries come out in no fixed order. Once the dictionary is empty, the default
				// pair's key 0 cannot be removed, which ends the loop.
				KeyValuePair<Int64, Int64> _Pair = aParentDic.FirstOrDefault();
				Int64 _PairValue;
				// An entry whose key or value is zero or negative is processed like any other,
				// since this overload has no filter.
				if (aParentDic.TryRemove(_Pair.Key, out _PairValue) == false) break;
				SqlWhere SelectWhere1 = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, _Pair.Key);
				SelectWheres.Add(SelectWhere1);
				DbCommand SelectComm = groupDal.GetSelectCommand(aConn, SelectWheres, null, null, aSelectColumns);
				using (DbDataReader _Reader = groupDal.ExecuteReader(SelectComm))
				{
					if (_Reader != null)
					{
						// Only the first group row for each source plan is copied here as well.
						if (_Reader.Read())
						{
							if (!_TaskResult) return false;
							if (aComm.IsCancel) return false;
							MGroup model = new MGroup();
							BGroup.ReaderToModel(_Reader, model, aSelectColumns);
							Int64 _newGuid = GuidFactory.GetGuid(aKey);
							// The dictionary value is used as both target plan UUID and plan ID;
							// child pastes below get 0 as plan ID.
							DbCommand InsertComm = groupDal.GetCopyCommand(aConn, model.UUID, _Pair.Value, _Pair.Value, _newGuid);
							groupDal.ExecuteNonQuery(InsertComm);
							aGridAgent.Add(EDataType.Group, _Pair.Value, _newGuid);
							aTreeAgent.Add(EDataType.Group, _Pair.Value, _newGuid, 0, model.Name, EPause.enable);

							Parallel.Invoke(
								()=>{if (_TaskResult == true && !BKeyword.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BIdea.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPhone.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BWindows.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLists.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BLinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BPCShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BMobileShortSublinks.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BShortGuides.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;},
								()=>{if (_TaskResult == true && !BSublink.ParentPaste(aComm, aConn, aKey, aGridAgent, aTreeStatus,
									CopyCutPasteType.Copy, model.UUID, _Pair.Value, 0, _newGuid, 0)) _TaskResult = false;}
								);
							// The source group's UUID, not the new one, goes into the caller's
							// set, and only after its child pastes have returned.
							aHashSet.Add(model.UUID);
							aTreeStatus.Add(EDataType.Group, _Pair.Value);
						}
					}
				}
				// Advanced once per dictionary entry, including entries that matched no group row.
				MyTools.CountIncrement(ref _TaskCurrentCount);
				aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
			}
			// True when the dictionary was fully drained with no failed child paste and no
			// cancellation.
			return _TaskResult;
		}

	}
	
}
