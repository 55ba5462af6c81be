/*
 * Bit flags that choose which parts of an attribute to handle; Basic | UserData is 3 and None is
 * 0.
 */
using System;

namespace MelroBex.Handlers
{
    [Flags]
    public enum AttributeProperty
    {
        None = 0,
        Basic = 0x1,
        UserData = 0x2
    }
}
