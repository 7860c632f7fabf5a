/*
 * Holds an article's title, summary and body as plain strings without validation.
 */
namespace Articles
{
    class Article
	{
        public string Title { get; set; }
        string summary;
        string body;
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
    }
}
