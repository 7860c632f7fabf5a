/*
 * Holds three text values for a report header: a title exposed as a property, and a subtitle and
 * footer exposed through get and set methods. No setter validates its input, so null is stored as
 * given.
 */
namespace ReportHeaders
{
    class ReportHeader
    {
        #region 属性
        private string title;
        private string subtitle;
        private string footer;
        /// <summary>
        /// 标题
        /// </summary>
        internal string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// 副标题
        /// </summary>
        internal string GetSubtitle()
        {
            return subtitle;
        }

        internal void SetSubtitle(string value)
        {
            subtitle = value;
        }

        /// <summary>
        /// 页脚
        /// </summary>
        internal string GetFooter()
        {
            return footer;
        }

        internal void SetFooter(string value)
        {
            footer = value;
        }
        #endregion
    }
}
