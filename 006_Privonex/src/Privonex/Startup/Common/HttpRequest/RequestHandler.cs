/*
 * Defines a callback type that takes one RequestHandlerEvent and returns nothing.
 */
namespace Privonex.Startup.Common.HttpRequest
{
    public delegate void RequestHandler(RequestHandlerEvent e);
}
