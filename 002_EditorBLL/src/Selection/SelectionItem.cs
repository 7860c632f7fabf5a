namespace Selection
{
    /// <summary>
    /// 选择项（HeaderSet 所持；代码库中无成员被调用）
    /// </summary>
    class SelectionItem
    {
    }
}
