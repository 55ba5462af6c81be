/*
 * Holds only a pointer to layer data, so copying the struct copies the pointer and not the layers.
 */
using System;

namespace MelroBex.Handlers.Element.Definitions
{
    public struct TCompositeQuantities
    {
        private readonly IntPtr intPtrLayers;
    }
}
