/*
 * Idea level: ExpandIdea is 0 and SeniorIdea is 1.
 */
namespace Editor.Domain.CommEnum
{
    public enum IdeaLevelType
    {
        ExpandIdea,
        SeniorIdea
    }
}
