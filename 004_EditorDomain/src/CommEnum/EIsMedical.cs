/*
 * Idea kind: Ordinary is 0, and Medical, labelled eight-standard idea, is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EIsMedical
    {
        [AttachBinderData("普通创意")]
        Ordinary,
        [AttachBinderData("八准创意")]
        Medical
    }
}
