namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 计划的语义依赖
    /// </summary>
    public enum EPlanSDep
    {
        None = 0,
        PCMobileSimilar = 1,
    }
}
