/*
 * Clipboard mode: None is 0, Copy is 1 and Cut is 2.
 */
namespace Editor.Domain.Common
{
    public enum CopyCutPasteType
    {
        None,
        Copy,
        Cut
    }
}
