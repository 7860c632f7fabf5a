/*
 * Seven senior idea kinds, numbered 0 to 6 in declared order.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum ESeniorIdea
    {
        [AttachBinderData("凤舞橱窗")]
        Windows,
        [AttachBinderData("凤舞导航")]
        Guides,
        /// <summary>
        /// Adding 10 gives the same-named EDataType member, so Links goes from 2 to 12;
        /// EUploadDataType puts Lists before Links instead.
        /// </summary>
        [AttachBinderData("凤舞长子链")]
        Links,
        [AttachBinderData("凤舞列表")]
        Lists,

        [AttachBinderData("凤舞短子链")]
        PCShortSublinks,
        [AttachBinderData("凤舞移动短子链")]
        MobileShortSublinks,
        [AttachBinderData("凤舞短导航")]
        ShortGuides
    }
}
