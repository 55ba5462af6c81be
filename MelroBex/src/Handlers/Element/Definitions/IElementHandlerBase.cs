/*
 * Contract for asking which operations a handler offers per element type.
 */
namespace MelroBex.Handlers.Element.Definitions
{
    public interface IElementHandlerBase
    {
        TElementOperation GetFeatures(TElementType aType);
    }
}
