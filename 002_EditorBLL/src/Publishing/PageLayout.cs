namespace YmCC5daJdKZyxVmNSF
{
    /// <summary>
    /// 版面（Catalog 所持，命名空间如调用方所写；代码库中无成员被调用）
    /// </summary>
    class PageLayout
    {
    }
}
