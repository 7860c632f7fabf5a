// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.AdSDK
{
    public class AdWindow
    {
    }
}
