namespace Editor.BLL.UpdateDB.Command.EditorDB
{
    /// <summary>
    /// 30.10.09.701.20170831.0：最旧的版本，从不执行
    /// </summary>
    public class EditorDB_20170923 : VersionOnlyCommand
    {
    }

    /// <summary>
    /// 升到 30.10.09.701.20180425.0：只存入版本
    /// </summary>
    public class EditorDB_20180425 : VersionOnlyCommand
    {
    }

    /// <summary>
    /// 升到 30.10.09.701.20180514.0：只存入版本
    /// </summary>
    public class EditorDB_20180514 : VersionOnlyCommand
    {
    }

    /// <summary>
    /// 升到 30.10.09.701.20180919.0：只存入版本
    /// </summary>
    public class EditorDB_20180919 : VersionOnlyCommand
    {
    }

    /// <summary>
    /// 升到 30.10.09.701.20180921.0：只存入版本
    /// </summary>
    public class EditorDB_20180921 : VersionOnlyCommand
    {
    }
}
