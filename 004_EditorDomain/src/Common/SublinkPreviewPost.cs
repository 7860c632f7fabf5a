/*
 * Sublink preview positions: Extension is 0, ExtensionLink is 1 and MobileExtension is 2.
 */
namespace Editor.Domain.Common
{
	public enum SublinkPreviewPost
	{
		Extension, ExtensionLink, MobileExtension
	}
}
