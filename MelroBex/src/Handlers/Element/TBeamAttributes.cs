/*
 * Beam structs passed to the BeamInfo calls; placement and quantities each wrap one
 * pointer-holding struct, and the attributes struct declares no fields.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TBeamAttributes
    {
    }

    public struct TBeamPlacement
    {
        public TElementPlacement ElementPlacement;
    }

    public struct TBeamQuantities
    {
        public TCompositeQuantities CompositeQuantities;
    }
}
