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

        /// <summary>
        /// 短子链的链接修改方式：1 整体替换四个链接，2 把旧文字替换为新文字，3 追加一段路径（BMobileShortSublinks.URLEdit）
        /// </summary>
        public int CoverType { get; set; }

        /// <summary>
        /// 短子链第一个链接的新值（或追加的路径）
        /// </summary>
        public string ShortSublink { get; set; }

        /// <summary>
        /// 短子链第二个链接的新值（或追加的路径）
        /// </summary>
        public string MSublink { get; set; }

        /// <summary>
        /// 短子链第三个链接（PC 访问链接）的新值
        /// </summary>
        public string WebPCLink { get; set; }

        /// <summary>
        /// 短子链第四个链接（移动访问链接）的新值
        /// </summary>
        public string WebMLink { get; set; }

        /// <summary>
        /// 替换时第一个链接中被替换的旧文字
        /// </summary>
        public string OldShortSublink { get; set; }

        /// <summary>
        /// 替换时第二个链接中被替换的旧文字
        /// </summary>
        public string OldMLink { get; set; }

        /// <summary>
        /// 所编辑各行写入的计划编号
        /// </summary>
        public long PlanID { get; set; }
    }
}
