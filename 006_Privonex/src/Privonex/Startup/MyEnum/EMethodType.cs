/*
 * Holds a single method type, config, whose underlying value is zero.
 */
namespace Privonex.Startup.MyEnum
{
    public enum EMethodType
    {
        config
    }
}
