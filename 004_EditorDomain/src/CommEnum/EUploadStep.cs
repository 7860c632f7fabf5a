/*
 * Upload steps, numbered 0 to 2: Select, Check and Upload.
 */
namespace Editor.Domain.CommEnum
{
    public enum EUploadStep
    {
        Select,
        Check,
        Upload
    }
}
