using Editor.Domain.CommEnum;

namespace Editor.Domain.Setting
{
    /// <summary>
    /// 关键词去重的设置：在哪一层（计划或单元）内比较，是否要求匹配方式相同、短语匹配相同，是否每个单元都保留一个
    /// </summary>
    public class DelRepeatKeywordSetting
    {
        public EDataType TargetType { get; set; }

        public bool IsSameMode { get; set; }

        public bool IsSamePhrash { get; set; }

        public bool IsSaveAllInGroup { get; set; }

        public bool IsUnShowDeleatedKeyword { get; set; }

        public bool IsUnShowPausedKeyword { get; set; }
    }
}
