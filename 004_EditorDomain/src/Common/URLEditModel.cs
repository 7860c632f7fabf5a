using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// URL 批量编辑：编辑的列、方式与内容
    /// </summary>
    public class URLEditModel
    {
        /// <summary>
        /// 编辑的 URL 列（列名）
        /// </summary>
        public List<string> Coloums { get; set; }

        /// <summary>
        /// 跳过空 URL
        /// </summary>
        public bool IsSkipNull { get; set; }

        /// <summary>
        /// 编辑方式
        /// </summary>
        public EURLEditOpt URLOpt { get; set; }

        /// <summary>
        /// 新的 URL，或追加的内容
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 所编辑行的单元（树状态按它标记）
        /// </summary>
        public long GroupUUID { get; set; }

        /// <summary>
        /// 所选各行的UUID
        /// </summary>
        public List<long> UUID { get; set; }

        /// <summary>
        /// 所选各列的新值：每列取 URL
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ToDic()
        {
            System.Collections.Generic.Dictionary<string, object> _Values = new System.Collections.Generic.Dictionary<string, object>();
            foreach (string _Column in this.Coloums ?? new List<string>())
            {
                _Values[_Column] = this.URL;
            }
            return _Values;
        }
    }
}
