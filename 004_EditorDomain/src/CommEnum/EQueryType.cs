namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// What a live query fetches: price, rank, or both; IDSearch fetches prices for keywords chosen by id.
    /// </summary>
    public enum EQueryType
    {
        QueryPrice,
        QueryRank,
        QueryAll,
        IDSearch
    }
}
