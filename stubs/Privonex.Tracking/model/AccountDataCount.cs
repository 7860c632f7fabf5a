// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.Tracking.model
{
    public class AccountDataCount
    {
    }
}
