/*
 * Attribute struct shared by the door, window and opening info calls; it declares no fields.
 */
namespace MelroBex.Handlers.Element
{
    public struct TOpeningAttributes
    {
    }
}
