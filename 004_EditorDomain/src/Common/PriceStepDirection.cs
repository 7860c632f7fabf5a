/*
 * Price step direction: None (0) has no label, Up is 1 and Down is 2.
 */
using Pro.Common;

namespace Editor.Domain.Common
{
    public enum PriceStepDirection
    {
        None,
        [AttachBinderData("上调")]
        Up,
        [AttachBinderData("下调")]
        Down
    }
}
