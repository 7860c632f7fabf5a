// Stand-in for the Privonex message-queue SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MQSDK
{
    public static class MQService
    {
    }
}
