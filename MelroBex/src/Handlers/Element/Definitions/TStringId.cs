/*
 * Same layout as TLongStringId but 64 bytes, which is the size ZonePlacement_AddRelatedElement
 * passes inline.
 */
using System.Runtime.InteropServices;

namespace MelroBex.Handlers.Element.Definitions
{
    public struct TStringId
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StringIdHelper.KStringIdSize)]
        private byte[] Data;
    }
}
