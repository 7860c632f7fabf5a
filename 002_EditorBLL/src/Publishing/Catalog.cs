/*
 * Pairs a page layout with a list of articles, storing both without checks.
 */
using System.Collections.Generic;
using YmCC5daJdKZyxVmNSF;
using Articles;

namespace Publishing
{
    class Catalog
    {
        PageLayout layout;
        List<Article> articles;


        public PageLayout Layout
        {
            get { return layout; }
            set { layout = value; }
        }

        /// <summary>
        /// Null until assigned; the list is shared, not copied.
        /// </summary>
        public List<Article> Articles
        {
            get { return articles; }
            set { articles = value; }
        }

    }
}
