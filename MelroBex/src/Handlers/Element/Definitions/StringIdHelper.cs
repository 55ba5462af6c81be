/*
 * Converts between strings and the fixed-size, zero-terminated UTF-8 byte arrays held in TStringId
 * (64 bytes) and TLongStringId (256 bytes).
 */
using System;
using System.Text;

namespace MelroBex.Handlers.Element.Definitions
{
    internal static class StringIdHelper
    {
        internal const int KStringIdSize = 64;
        internal const int KLongStringIdSize = 256;

        internal static string ToString(byte[] aData)
        {
            if (aData == null)
                return "";
            // The text ends at the first zero byte, or covers the whole array if there is none;
            // the bytes of "AB" followed by zeros give "AB".
            int length = Array.IndexOf(aData, (byte)0);
            return Encoding.UTF8.GetString(aData, 0, length < 0 ? aData.Length : length);
        }

        internal static void Set(ref byte[] aData, string aValue)
        {
            // Keeps the existing length, so a 64-byte id stays 64 bytes; a null array becomes 256
            // bytes.
            aData = new byte[aData != null ? aData.Length : KLongStringIdSize];
            byte[] bytes = Encoding.UTF8.GetBytes(aValue ?? "");
            // Copies at most length - 1 bytes so the last byte stays zero; "Wall-01" written into
            // 64 bytes fills 7 and leaves 57 zeros.
            Array.Copy(bytes, aData, Math.Min(bytes.Length, aData.Length - 1));
        }
    }
}
