/*
 * Account selection scope: All is 0, Custom is 1 and Agent is 2.
 */
namespace Editor.Domain.Common
{
    public enum SelectAccountItemType
    {
        All,
        Custom,
        Agent
    }
}
