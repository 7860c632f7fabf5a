using System.Collections.Generic;

namespace Editor.Domain.Error
{
    /// <summary>
    /// 名称重复的验证结果：与之重复的行
    /// </summary>
    public class WordRepeatValidate : ValidResult
    {
        public List<long> RepeatUUIDs { get; set; } = new List<long>();
    }
}
