namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// What a live query fetches: price, rank, or both.
    /// </summary>
    public enum EQueryType
    {
        QueryPrice,
        QueryRank,
        QueryAll
    }
}
