/*
 * Stores a page's title and subtitle, the title through a property and the subtitle through
 * separate get and set methods.
 */
namespace App.Pages
{
    class PageHeader
    {
        #region 私有变量
        private string title;
        private string subtitle;
        #endregion

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Returns null until SetSubtitle has been called.
        /// </summary>
        public string GetSubtitle() { return subtitle; }

        public void SetSubtitle(string value) { subtitle = value; }
    }
}
