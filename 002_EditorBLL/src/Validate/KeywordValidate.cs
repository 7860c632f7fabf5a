using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.Validate
{
    /// <summary>
    /// 关键词一行的校验（按列）与单元内的重复校验；错误码按计划（3xxxx）、单元（4xxxx）的编号排为 5xxxx
    /// </summary>
    public class KeywordValidate
    {
        /// <summary>
        /// 校验一行的一列：关键词、出价、匹配方式、访问地址与移动访问地址；其它列不校验
        /// </summary>
        public static ValidResult TreeNode(DBKey aKey, MKeyword aItem, string aColumn)
        {
            ValidResult _Result = ErrorManager.GetValidationResult();
            switch (aColumn)
            {
                case JW_Keyword.Word: _Result = KeywordWordValidate.Validate(aItem.Word); break;
                case JW_Keyword.Price: _Result = KeywordPriceValidate.Validate(aItem.Price); break;
                case JW_Keyword.MatchType: _Result = KeywordMatchTypeValidate(aItem.MatchType); break;
                case JW_Keyword.VisitUrl: _Result = KeywordVisitUrlValidate.Validate(aKey, aItem.VisitUrl); break;
                case JW_Keyword.MobileVisitUrl: _Result = KeywordMobileVisitUrlValidate.Validate(aKey, aItem.MobileVisitUrl); break;
            }
            _Result.UUID = aItem.UUID;
            _Result.ColumnName = aColumn;
            return _Result;
        }

        private static ValidResult KeywordMatchTypeValidate(EMatchType aValue)
        {
            return Enum.IsDefined(typeof(EMatchType), aValue) ? ErrorManager.GetValidationResult() : ErrorManager.GetValidationResult(50601);
        }

        /// <summary>
        /// 重新计算这些单元下关键词的重复状态：同一单元内重复值（关键词）相同的未删除关键词为 1，其余为 0
        /// </summary>
        public static void KeywordReapetValidate(DbConnection aConn, List<long> aGroupUuids)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>
                {
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.Contain, ColumnName = JW_Keyword.GroupUUID, Values = aGroupUuids },
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.UnEqual, ColumnName = JW_Keyword.Tag, Value = (int)ETagType.Delete }
                };
                List<Tuple<long, long, string>> _List = new List<Tuple<long, long, string>>();
                BGroup.ReadRows(DalFactory.EditorDB.Keyword, aConn, _Wheres, aReader => _List.Add(Tuple.Create(MyConvert.ToLong(aReader[JW_Keyword.UUID]), MyConvert.ToLong(aReader[JW_Keyword.GroupUUID]), aReader[JW_Keyword.Repeat] as string)),
                    BKeyword.KeywordColumns(JW_Keyword.UUID, JW_Keyword.GroupUUID, JW_Keyword.Repeat));
                ILookup<bool, long> _ByRepeat = _List.GroupBy(aItem => Tuple.Create(aItem.Item2, aItem.Item3))
                    .SelectMany(aGroup => aGroup.Select(aItem => new { Repeated = aGroup.Count() > 1, aItem.Item1 }))
                    .ToLookup(aItem => aItem.Repeated, aItem => aItem.Item1);
                foreach (bool _Repeated in new[] { true, false })
                {
                    List<long> _Uuids = _ByRepeat[_Repeated].ToList();
                    if (_Uuids.Count > 0)
                    {
                        BKeyword.Update(aConn, _Uuids, _Repeated ? 1 : 0, JW_Keyword.RepeatStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 关键词与否词的冲突校验：本库不存冲突所需的否词匹配规则，不做校验（ConflictsStatus 不变）
        /// </summary>
        public static void KeywordConflictValidate(DbConnection aConn, long aGroupUuid)
        {
        }
    }

    public class KeywordWordValidate
    {
        /// <summary>
        /// 关键词不能为空，不超过 40 字节（按 Encoding.Default 计）
        /// </summary>
        public static ValidResult Validate(string aValue)
        {
            if (EditorConfig.IgnoreValidate == 1)
            {
                return ErrorManager.GetValidationResult();
            }
            if (string.IsNullOrEmpty(aValue) || string.IsNullOrEmpty(aValue.Trim()))
            {
                return ErrorManager.GetValidationResult(1030);
            }
            if (Encoding.Default.GetByteCount(aValue.Trim()) > 40)
            {
                return ErrorManager.GetValidationResult(50402);
            }
            return ErrorManager.GetValidationResult();
        }
    }

    public class KeywordPriceValidate
    {
        /// <summary>
        /// 关键词出价：0 为使用单元出价，其余同单元出价的范围
        /// </summary>
        public static ValidResult Validate(double aValue)
        {
            if (aValue == 0)
            {
                return ErrorManager.GetValidationResult();
            }
            return GroupPriceValidate.Validate(aValue);
        }
    }

    public class KeywordVisitUrlValidate
    {
        /// <summary>
        /// 访问地址：可为空；不超过 1024 字节，在账户的计算机端域名内，为网址
        /// </summary>
        public static ValidResult Validate(DBKey aKey, string aUrl)
        {
            return KeywordMobileVisitUrlValidate.Validate(aUrl, AllowDomainFactory.GetPCAllowDomain(aKey));
        }
    }

    public class KeywordMobileVisitUrlValidate
    {
        /// <summary>
        /// 移动访问地址：可为空；不超过 1024 字节，在账户的移动端域名内，为网址
        /// </summary>
        public static ValidResult Validate(DBKey aKey, string aUrl)
        {
            return Validate(aUrl, AllowDomainFactory.GetMobileAllowDomain(aKey));
        }

        internal static ValidResult Validate(string aUrl, List<string> aAllowDomains)
        {
            if (EditorConfig.IgnoreValidate == 1 || string.IsNullOrEmpty(aUrl))
            {
                return ErrorManager.GetValidationResult();
            }
            string _Value = aUrl.Trim();
            if (Encoding.Default.GetByteCount(_Value) > 1024)
            {
                return ErrorManager.GetValidationResult(1047);
            }
            if (aAllowDomains != null && aAllowDomains.Count > 0 && !MyTools.ValidateDomain(aAllowDomains, _Value))
            {
                return ErrorManager.GetValidationResult(10410);
            }
            if (!MyTools.IsValidUrl(_Value))
            {
                return ErrorManager.GetValidationResult(1003);
            }
            return ErrorManager.GetValidationResult();
        }
    }
}
