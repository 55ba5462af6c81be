/*
 * Declares RequestsHandler, an abstract class with no members.
 */
namespace MelroBex.Handlers
{
    public abstract class RequestsHandler
    {
    }
}
