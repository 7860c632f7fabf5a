/*
 * Narrows the upload check's database reads to given ID lists, and walks the rows it gets back for
 * windows, guides and lists. Each Validate method wraps one "contains" filter over the supplied
 * IDs and hands it to the class's group, plan, keyword or idea loader. The loader classes read
 * enabled rows under a set of group IDs and collect each row's GroupUUID and PlanUUID into two
 * concurrent dictionaries. The checker classes read rows, validate them by tag and report each
 * result to the owning UploadCheckData. That owner's processedCount, idNameMap, selectResult and
 * taskCommand are the state they share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.BLL.Factory;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.BLL.EditorDB;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 发布数据检查
    /// </summary>
    public partial class UploadCheckData
    {
        /// <summary>
        /// Builds a one-element condition list (GroupUUID in uuids) on the Group table and lets
        /// LoadGroupData do the read. The list is created fresh on each call, so conditions from
        /// earlier calls never carry over.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateGroups(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadGroupData(xDynamicValueList);
        }
        /// <summary>
        /// The body matches ValidateGroups line for line, so both issue the same Group query for
        /// the same IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateGroupEntries(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadGroupData(xDynamicValueList);
        }
        /// <summary>
        /// Filters the Plan table on its GroupUUID column, not its UUID, so the IDs act as group
        /// IDs. For example, uuids [7] selects every plan whose GroupUUID is 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidatePlans(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadPlanData(xDynamicValueList);
        }
        /// <summary>
        /// The body matches ValidatePlans, so the given IDs are also matched against Plan.GroupUUID
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidatePlanEntries(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadPlanData(xDynamicValueList);
        }
        /// <summary>
        /// Keyword rows are matched by GroupUUID here, so this selects every keyword under the
        /// given groups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateKeywords(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadKeywords(xDynamicValueList);
        }
        /// <summary>
        /// Unlike ValidateKeywords, this matches Keyword rows on UUID, so only the listed keywords
        /// themselves are loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateKeywordItems(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, "UUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadKeywords(xDynamicValueList);
        }
        /// <summary>
        /// The same UUID-based Keyword query as ValidateKeywordItems, fed to the same LoadKeywords.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateKeywordEntries(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, "UUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadKeywords(xDynamicValueList);
        }
        /// <summary>
        /// Idea rows are matched on their own UUID and passed to LoadIdeas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateIdeas(List<long> uuids)
        {
            List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
            SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.And, "UUID", uuids);
            xDynamicValueList.Add(xDynamicValueEquals);
            LoadIdeas(xDynamicValueList);
        }
        /// <summary>
        /// Collects the distinct group and plan IDs that enabled windows rows point to. The
        /// constructor sets nothing, so the caller must assign _SqlColumn, both dictionaries and
        /// WindowsUploadCheck before calling LoadWindowData.
        /// </summary>
        private sealed class ParentCollector
        {
            /// <summary>
            /// The same column set is passed to the query and to ReaderToModel, so each mapped
            /// field matches a selected column.
            /// </summary>
            public SqlColumn[] _SqlColumn;
            /// <summary>
            /// Key and value are always the same group ID, so the dictionary works as a set of
            /// distinct IDs.
            /// </summary>
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentGroup;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentPlan;
            /// <summary>
            /// Owner whose taskCommand.Key is passed as the first argument of the windows read.
            /// </summary>
            public UploadCheckData WindowsUploadCheck;
            /// <summary>
            /// Cached reader callback. It is created on the first LoadWindowData call and reused
            /// afterwards, so every read binds the same ReadWindowRows delegate.
            /// </summary>
            public IDbDataReaderCallBack WindowsReaderCallback;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ParentCollector()
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadWindowData(List<long> taskUuid)
            {
                List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
                // The first condition restricts rows to the group IDs in taskUuid.
                SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", taskUuid);
                // Joined with And, so only rows with Enabled equal to 1 contribute parent IDs and
                // disabled windows are ignored.
                SqlWhere xEnabledEquals = DalFactory.EditorDB.Windows.GetWhereEqual(ESqlConnectionSign.And, "Enabled", 1);
                xDynamicValueList.Add(xDynamicValueEquals);
                xDynamicValueList.Add(xEnabledEquals);
                try
                {
                    BWindows.GetDataReader(WindowsUploadCheck.taskCommand.Key, xDynamicValueList, null, null, WindowsReaderCallback ?? (WindowsReaderCallback = new IDbDataReaderCallBack(ReadWindowRows)), _SqlColumn);
                }
                catch (System.Exception xEx)
                {
                    // The error is logged and not rethrown, so the caller continues with whatever
                    // IDs were collected before the failure.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(xEx);
                }
            }
            /// <summary>
            /// Reads until the reader is exhausted, mapping each row into a new MWindows before
            /// taking its two parent keys.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReadWindowRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MWindows xInfo = new MWindows();
                    BWindows.ReaderToModel(_Reader, xInfo, _SqlColumn);
                    // The indexer overwrites instead of throwing on a duplicate key. Ten windows
                    // under group 5 therefore leave a single 5→5 entry.
                    _DicParentGroup[xInfo.GroupUUID] = xInfo.GroupUUID;
                    _DicParentPlan[xInfo.PlanUUID] = xInfo.PlanUUID;
                }
            }
        }
        /// <summary>
        /// Checks windows rows for the upload. Each row is counted, filtered by permission and by
        /// failed parents, then handled by its tag: Add and Update rows are validated, Delete rows
        /// are accepted directly.
        /// </summary>
        private sealed class WindowsQuery
        {
            /// <summary>
            /// When false, every row is still counted but only reported as empty progress; nothing
            /// is mapped, validated or marked correct.
            /// </summary>
            public bool _HasPermission;
            /// <summary>
            /// Category used for every report. Its binder text also forms the first half of the
            /// idNameMap values written on Add failures.
            /// </summary>
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;
            public UploadCheckData WindowsChecksOwner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WindowsQuery()
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CheckWindowRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // The count is raised only when the current selection is Windows, and before
                    // the permission check, so skipped rows are counted too.
                    if (WindowsChecksOwner.selectResult.DataType == EDataType.Windows)
                    {
                        MyTools.CountIncrement(ref WindowsChecksOwner.processedCount);
                    }
                    if (!_HasPermission)
                    {
                        WindowsChecksOwner.ReportEmptyProgress(_DataType);
                        continue;
                    }
                    // Rows are mapped only after the permission check, so unpermitted rows cost no
                    // model allocation.
                    MWindows xUploadInfo = new MWindows();
                    BWindows.ReaderToModel(_Reader, xUploadInfo, _SqlColumn);
                    // Skips a row whose group or plan UUID is already a key in idNameMap. For
                    // example, if an Add of UUID 42 failed earlier, a row with GroupUUID 42 gets
                    // empty progress here and no validation.
                    if (WindowsChecksOwner.idNameMap.ContainsKey(xUploadInfo.GroupUUID) || WindowsChecksOwner.idNameMap.ContainsKey(xUploadInfo.PlanUUID))
                    {
                        WindowsChecksOwner.ReportEmptyProgress(_DataType);
                        continue;
                    }
                    // Tags other than Add, Update and Delete match no case, so such a row gets no
                    // report of any kind.
                    ETagType xItemTag = xUploadInfo.Tag;
                    switch (xItemTag)
                    {
                        case ETagType.Add:
                            {
                                UploadCheckErrorItem xCheckInfo = null;
                                if (!WindowsChecksOwner.ValidateWindowsRow(_DataType, xUploadInfo, out xCheckInfo))
                                {
                                    // Only Add failures are recorded. The row's UUID maps to
                                    // "<_DataType binder>_<Windows binder>", which makes later
                                    // rows that name this UUID as their group or plan be skipped
                                    // by the check above.
                                    WindowsChecksOwner.idNameMap[xUploadInfo.UUID] = _DataType.GetAttachBinderData() + "_" + EUploadDataType.Windows.GetAttachBinderData();
                                    WindowsChecksOwner.ReportErrorItem(_DataType, xCheckInfo);
                                    continue;
                                }
                                // The tag and the row's own UUID, GroupUUID and PlanUUID go to
                                // SetCorrectRow, so the accepted row stays tied to its parents.
                                WindowsChecksOwner.SetCorrectRow(_DataType, ETagType.Add, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                        // Same validation as Add, but a failure here writes nothing to idNameMap,
                        // so rows referring to this UUID are still checked.
                        case ETagType.Update:
                            {
                                UploadCheckErrorItem xCheckInfo = null;
                                if (!WindowsChecksOwner.ValidateWindowsRow(_DataType, xUploadInfo, out xCheckInfo))
                                {
                                    WindowsChecksOwner.ReportErrorItem(_DataType, xCheckInfo);
                                    continue;
                                }
                                WindowsChecksOwner.SetCorrectRow(_DataType, ETagType.Update, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                        // Delete rows are accepted without calling ValidateWindowsRow.
                        case ETagType.Delete:
                            {
                                WindowsChecksOwner.SetCorrectRow(_DataType, ETagType.Delete, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Guides counterpart of ParentCollector: gathers distinct group and plan IDs from enabled
        /// guides rows. All public fields must be set before LoadGuideData runs.
        /// </summary>
        private sealed class GuidesDataLoader
        {
            public SqlColumn[] _SqlColumn;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentGroup;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData GuidesUploadCheck;
            public IDbDataReaderCallBack GuidesReaderCallback;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public GuidesDataLoader()
            {
            }
            /// <summary>
            /// Filters Guides on GroupUUID in taskUuid and Enabled = 1, both joined with And.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadGuideData(List<long> taskUuid)
            {
                List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
                SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Guides.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", taskUuid);
                SqlWhere xEnabledEquals = DalFactory.EditorDB.Guides.GetWhereEqual(ESqlConnectionSign.And, "Enabled", 1);
                xDynamicValueList.Add(xDynamicValueEquals);
                xDynamicValueList.Add(xEnabledEquals);
                try
                {
                    // The ReadGuideRows delegate is created once per loader and reused on later
                    // reads.
                    BGuides.GetDataReader(GuidesUploadCheck.taskCommand.Key, xDynamicValueList, null, null, GuidesReaderCallback ?? (GuidesReaderCallback = new IDbDataReaderCallBack(ReadGuideRows)), _SqlColumn);
                }
                catch (System.Exception xEx)
                {
                    // Logged and swallowed, so the dictionaries may be only partly filled after a
                    // failed read.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(xEx);
                }
            }
            /// <summary>
            /// Maps each row into a new MGuides and records its group and plan IDs.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReadGuideRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MGuides xInfo = new MGuides();
                    BGuides.ReaderToModel(_Reader, xInfo, _SqlColumn);
                    // Repeated IDs overwrite the same entry, so each dictionary ends up holding
                    // distinct IDs.
                    _DicParentGroup[xInfo.GroupUUID] = xInfo.GroupUUID;
                    _DicParentPlan[xInfo.PlanUUID] = xInfo.PlanUUID;
                }
            }
        }
        /// <summary>
        /// Guides counterpart of WindowsQuery, with the same order of count, permission, parent and
        /// tag checks.
        /// </summary>
        private sealed class GuidesQuery
        {
            public bool _HasPermission;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;
            public UploadCheckData GuidesChecksOwner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public GuidesQuery()
            {
            }
            /// <summary>
            /// Reads guides rows to the end, reporting each one through the GuidesChecksOwner
            /// methods.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CheckGuideRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // Counted only when the selection is Guides, and before the permission check.
                    if (GuidesChecksOwner.selectResult.DataType == EDataType.Guides)
                    {
                        MyTools.CountIncrement(ref GuidesChecksOwner.processedCount);
                    }
                    if (!_HasPermission)
                    {
                        GuidesChecksOwner.ReportEmptyProgress(_DataType);
                        continue;
                    }
                    MGuides xUploadInfo = new MGuides();
                    BGuides.ReaderToModel(_Reader, xUploadInfo, _SqlColumn);
                    // Guides under a group or plan UUID already present in idNameMap are passed
                    // over with empty progress.
                    if (GuidesChecksOwner.idNameMap.ContainsKey(xUploadInfo.GroupUUID) || GuidesChecksOwner.idNameMap.ContainsKey(xUploadInfo.PlanUUID))
                    {
                        GuidesChecksOwner.ReportEmptyProgress(_DataType);
                        continue;
                    }
                    ETagType xItemTag = xUploadInfo.Tag;
                    switch (xItemTag)
                    {
                        case ETagType.Add:
                            {
                                UploadCheckErrorItem xCheckInfo = null;
                                // A failed Add is the only path that adds a key to idNameMap;
                                // Update failures are only reported.
                                if (!GuidesChecksOwner.ValidateGuidesRow(_DataType, xUploadInfo, out xCheckInfo))
                                {
                                    // The value joins the _DataType binder text with the Guides
                                    // binder text through an underscore.
                                    GuidesChecksOwner.idNameMap[xUploadInfo.UUID] = _DataType.GetAttachBinderData() + "_" + EUploadDataType.Guides.GetAttachBinderData();
                                    GuidesChecksOwner.ReportErrorItem(_DataType, xCheckInfo);
                                    continue;
                                }
                                GuidesChecksOwner.SetCorrectRow(_DataType, ETagType.Add, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                        case ETagType.Update:
                            {
                                UploadCheckErrorItem xCheckInfo = null;
                                if (!GuidesChecksOwner.ValidateGuidesRow(_DataType, xUploadInfo, out xCheckInfo))
                                {
                                    GuidesChecksOwner.ReportErrorItem(_DataType, xCheckInfo);
                                    continue;
                                }
                                GuidesChecksOwner.SetCorrectRow(_DataType, ETagType.Update, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                        // Deleted guides are marked correct without validation.
                        case ETagType.Delete:
                            {
                                GuidesChecksOwner.SetCorrectRow(_DataType, ETagType.Delete, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Lists counterpart of the parent loaders: collects group and plan IDs from enabled lists
        /// rows under the given groups.
        /// </summary>
        private sealed class ListsDataLoader
        {
            public SqlColumn[] _SqlColumn;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentGroup;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData ListsUploadCheck;
            public IDbDataReaderCallBack ListsReaderCallback;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ListsDataLoader()
            {
            }
            /// <summary>
            /// Builds the GroupUUID-in and Enabled = 1 conditions on the Lists table.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadListData(List<long> taskUuid)
            {
                List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
                SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", taskUuid);
                SqlWhere xEnabledEquals = DalFactory.EditorDB.Lists.GetWhereEqual(ESqlConnectionSign.And, "Enabled", 1);
                xDynamicValueList.Add(xDynamicValueEquals);
                xDynamicValueList.Add(xEnabledEquals);
                try
                {
                    // Reuses one ReadListRows delegate across reads by caching it in
                    // ListsReaderCallback.
                    BLists.GetDataReader(ListsUploadCheck.taskCommand.Key, xDynamicValueList, null, null, ListsReaderCallback ?? (ListsReaderCallback = new IDbDataReaderCallBack(ReadListRows)), _SqlColumn);
                }
                catch (System.Exception xEx)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(xEx);
                }
            }
            /// <summary>
            /// Each row is mapped into a new MLists and only its two parent keys are kept.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void ReadListRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MLists xInfo = new MLists();
                    BLists.ReaderToModel(_Reader, xInfo, _SqlColumn);
                    _DicParentGroup[xInfo.GroupUUID] = xInfo.GroupUUID;
                    _DicParentPlan[xInfo.PlanUUID] = xInfo.PlanUUID;
                }
            }
        }
        /// <summary>
        /// Checks lists rows with the same flow as WindowsQuery, using ValidateListRecord for Add
        /// and Update.
        /// </summary>
        private sealed class ListsRowChecker
        {
            public bool _HasPermission;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;
            public UploadCheckData ListsChecksOwner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ListsRowChecker()
            {
            }
            /// <summary>
            /// processedCount rises only when the selection is Lists.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void CheckListRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (ListsChecksOwner.selectResult.DataType == EDataType.Lists)
                    {
                        MyTools.CountIncrement(ref ListsChecksOwner.processedCount);
                    }
                    if (!_HasPermission)
                    {
                        ListsChecksOwner.ReportEmptyProgress(_DataType);
                        continue;
                    }
                    MLists xUploadInfo = new MLists();
                    BLists.ReaderToModel(_Reader, xUploadInfo, _SqlColumn);
                    // A row is skipped when its group or plan UUID already appears as a key in
                    // idNameMap.
                    if (ListsChecksOwner.idNameMap.ContainsKey(xUploadInfo.GroupUUID) || ListsChecksOwner.idNameMap.ContainsKey(xUploadInfo.PlanUUID))
                    {
                        ListsChecksOwner.ReportEmptyProgress(_DataType);
                        continue;
                    }
                    ETagType xItemTag = xUploadInfo.Tag;
                    switch (xItemTag)
                    {
                        case ETagType.Add:
                            {
                                UploadCheckErrorItem xCheckInfo = null;
                                if (!ListsChecksOwner.ValidateListRecord(_DataType, xUploadInfo, out xCheckInfo))
                                {
                                    // A failed Add stores the row's UUID with the "<_DataType
                                    // binder>_<Lists binder>" value, so rows naming it as a parent
                                    // are skipped later.
                                    ListsChecksOwner.idNameMap[xUploadInfo.UUID] = _DataType.GetAttachBinderData() + "_" + EUploadDataType.Lists.GetAttachBinderData();
                                    ListsChecksOwner.ReportErrorItem(_DataType, xCheckInfo);
                                    continue;
                                }
                                ListsChecksOwner.SetCorrectRow(_DataType, ETagType.Add, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                        case ETagType.Update:
                            {
                                UploadCheckErrorItem xCheckInfo = null;
                                if (!ListsChecksOwner.ValidateListRecord(_DataType, xUploadInfo, out xCheckInfo))
                                {
                                    ListsChecksOwner.ReportErrorItem(_DataType, xCheckInfo);
                                    continue;
                                }
                                ListsChecksOwner.SetCorrectRow(_DataType, ETagType.Update, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                        // Deleted lists go straight to SetCorrectRow.
                        case ETagType.Delete:
                            {
                                ListsChecksOwner.SetCorrectRow(_DataType, ETagType.Delete, xUploadInfo.UUID, xUploadInfo.GroupUUID, xUploadInfo.PlanUUID);
                                continue;
                            }
                    }
                }
            }
        }
        private sealed partial class LinkParentKeyLoader
        {
            /// <summary>
            /// These fields play the same roles as in the other loaders, and the caller must set
            /// them before LoadLinkData runs.
            /// </summary>
            public SqlColumn[] _SqlColumn;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentGroup;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData LinksUploadCheck;
            public IDbDataReaderCallBack LinksReaderCallback;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public LinkParentKeyLoader()
            {
            }
            /// <summary>
            /// Reads enabled Links rows whose GroupUUID is in taskUuid, passing LoadParentKeys as
            /// the reader callback.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadLinkData(List<long> taskUuid)
            {
                List<SqlWhere> xDynamicValueList = new List<SqlWhere>();
                SqlWhere xDynamicValueEquals = DalFactory.EditorDB.Links.GetWhereContain(ESqlConnectionSign.And, "GroupUUID", taskUuid);
                SqlWhere xEnabledEquals = DalFactory.EditorDB.Links.GetWhereEqual(ESqlConnectionSign.And, "Enabled", 1);
                xDynamicValueList.Add(xDynamicValueEquals);
                xDynamicValueList.Add(xEnabledEquals);
                try
                {
                    // The LoadParentKeys delegate is created on first use and cached in
                    // LinksReaderCallback.
                    Editor.BLL.EditorDB.BLinks.GetDataReader(LinksUploadCheck.taskCommand.Key, xDynamicValueList, null, null, LinksReaderCallback ?? (LinksReaderCallback = new IDbDataReaderCallBack(LoadParentKeys)), _SqlColumn);
                }
                catch (System.Exception xEx)
                {
                    // Read failures are logged and not rethrown.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(xEx);
                }
            }
        }
    }
}
