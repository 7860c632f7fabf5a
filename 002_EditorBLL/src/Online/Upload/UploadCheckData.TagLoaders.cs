using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        private sealed partial class TagUuidLoader
        {
            internal void LoadTagUuids(List<long> taskUuid)
            {
                // All three conditions are joined with And: the row's task must be in taskUuid,
                // its type must be ManagementTag, and its tag must equal Criteria.aType.
#if UPLOAD_TAG_TABLE // 标记表（JW_Tag、BTag）属另一代，本库无此表
                List<SqlWhere> _Where = new List<SqlWhere>();

                SqlWhere _PTaskUUID = DalFactory.EditorDB.Tag.GetWhereContain(ESqlConnectionSign.And,
                       nameof(MTag.TaskUUID), taskUuid);
                _Where.Add(_PTaskUUID);

                SqlWhere _PType = DalFactory.EditorDB.Tag.GetWhereEqual(ESqlConnectionSign.And,
                        nameof(MTag.Type), ETagType.ManagementTag);
                _Where.Add(_PType);

                SqlWhere _PTag = DalFactory.EditorDB.Tag.GetWhereEqual(ESqlConnectionSign.And,
                        nameof(MTag.Tag), Criteria.aType);
                _Where.Add(_PTag);

                try
                {
                    // The callback delegate is created on the first call only and reused
                    // afterwards.
                    BTag.GetDataReader(_Helper.Conn, _Where, null, null,
                        ReaderCallback ?? (ReaderCallback = new IDbDataReaderCallBack(ReadTags)), _SqlColumn);
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so the ID sets keep whatever rows were
                    // read before the failure.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
#endif
            }

            /// <summary>
            /// Reads every row the query returns and records each row's plan and group ID.
            /// </summary>
            internal void ReadTags(DbDataReader _Reader)
            {
#if UPLOAD_TAG_TABLE // 标记表（JW_Tag、BTag）属另一代，本库无此表
                while (_Reader.Read())
                {
                    MTag _model = new MTag();

                    BTag.ReaderToModel(_Reader, _model, _SqlColumn);

                    // Indexer assignment is used instead of Add, so an ID seen on several tags is
                    // stored once rather than failing as a duplicate key.
                    _PlanUUID[_model.PlanUUID] = _model.PlanUUID;
                    _GroupUUID[_model.GroupUUID] = _model.GroupUUID;
                }
#endif
            }
        }

        [Serializable]
        private sealed class TagSelectors
        {
            public static readonly TagSelectors Instance = new TagSelectors();
            public static Func<MTag, ETagType> CachedTagTypeSelector;
            public static Func<MTag, ETagType> CachedTagTypeSelectorSecond;
            public static Func<MTag, ETagType> CachedTagTypeSelectorThird;

            internal ETagType ReadTagType(MTag c)
            {
                return c.Tag;
            }

            internal ETagType ReadTagTypeSecond(MTag c)
            {
                return c.Tag;
            }

            internal ETagType ReadTagTypeThird(MTag c)
            {
                return c.Tag;
            }
        }
    }
}
