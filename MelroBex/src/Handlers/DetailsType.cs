/*
 * Flags that pick which info sections to read or write; Header | Placement is 5, and no member has
 * the value 0.
 */
using System;

namespace MelroBex.Handlers
{
    [Flags]
    public enum DetailsType
    {
        Header = 0x1,
        Attributes = 0x2,
        Placement = 0x4,
        Quantities = 0x8
    }
}
