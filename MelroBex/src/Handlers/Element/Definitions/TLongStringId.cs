/*
 * Fixed 256-byte inline buffer marshalled by value; StringIdHelper reads and writes its
 * zero-terminated UTF-8 text.
 */
using System.Runtime.InteropServices;

namespace MelroBex.Handlers.Element.Definitions
{
    public struct TLongStringId
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = StringIdHelper.KLongStringIdSize)]
        private byte[] Data;
    }
}
