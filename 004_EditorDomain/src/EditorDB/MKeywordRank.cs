namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 待查排名的关键词（关键词 ID、关键词、查询地域）
    /// </summary>
    public class MKeywordRank
    {
        public long KeywordId { get; set; }

        public string Keyword { get; set; }

        public string Region { get; set; }
    }
}
