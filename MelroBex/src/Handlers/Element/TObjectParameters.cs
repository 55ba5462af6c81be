/*
 * Carries a single pointer to parameter data, so copies share the same target.
 */
using System;

namespace MelroBex.Handlers.Element
{
    public struct TObjectParameters
    {
        private readonly IntPtr intPtrParameters;
    }
}
