namespace Pro.EditorQH360Enterprise.Config
{
    /// <summary>
    /// 帐户的云端设置（QH360Data.IsCloud）：本地帐户为 0，云端绑定的帐户为 1
    /// </summary>
    public enum CloudConfigEnum
    {
        ClosedCloud = 0,
        OpenCloud = 1
    }
}
