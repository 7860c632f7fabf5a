/*
 * Names the HTTP request verbs as an enum, numbered by default from GET as 0 to OPTIONS as 6.
 */
using System;


namespace Privonex.Startup.Common.HttpRequest.Enum
{
    public enum RequestMethod
    {
        GET,
        HEAD,
        POST,
        PUT,
        DELETE,
        TRACE,
        OPTIONS,
    }
}
