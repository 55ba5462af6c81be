/*
 * Object placement and quantities; TObjectQuantities is also the lamp quantities type in
 * NativeInterface.
 */
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TObjectPlacement
    {
        public TElementPlacement ElementPlacement;
    }

    public struct TObjectQuantities
    {
        public TCompositeQuantities CompositeQuantities;
    }
}
