/*
 * Lamp placement wraps a TElementPlacement; TColorStruct is declared here with no fields.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TLampPlacement
    {
        public TElementPlacement ElementPlacement;
    }

    public struct TColorStruct
    {
    }
}
