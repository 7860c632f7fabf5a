namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 编辑库（SQLite）上以实例调用的业务类的基类（BPhone.SyncMoveAll）
    /// </summary>
    public abstract class BEditorDBSQLite
    {
    }
}
