/*
 * Idea preview positions, numbered 0 to 3: Left, LeftLink, Right and Mobile.
 */
namespace Editor.Domain.Common
{
	public enum IdeaPreviewPost
	{
		Left, LeftLink, Right, Mobile
	}
}
