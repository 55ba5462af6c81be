/*
 * Reads the system's WinINet proxy settings into an InternetProxyInfo structure.
 * GetProxyInformation queries twice. The first call passes no buffer, so wininet reports the
 * needed size in length. The second call passes unmanaged memory of that size. The structure is
 * copied out before the finally block frees the memory.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace acad_bimtools.Common.Proxy
{
    public class ProxyConfig
    {
        private const uint InternetOptionProxy = 38;
        [DllImport("wininet.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool InternetQueryOption(IntPtr hInternet, uint dwOption, IntPtr lpBuffer, ref int lpdwBufferLength);
        public static InternetProxyInfo GetProxyInformation()
        {
            var length = 0;
            // The return value is ignored because this call only serves to fill length with the
            // required buffer size.
            InternetQueryOption(IntPtr.Zero, InternetOptionProxy, IntPtr.Zero, ref length);

            var buffer = IntPtr.Zero;

            try
            {
                buffer = Marshal.AllocHGlobal(length);

                if (InternetQueryOption(IntPtr.Zero, InternetOptionProxy, buffer, ref length))
                {
                    return (InternetProxyInfo)Marshal.PtrToStructure(buffer, typeof(InternetProxyInfo));
                }
                else
                {
                    // The parameterless Win32Exception takes its code from the last Win32 error,
                    // which is kept because SetLastError is true.
                    throw new Win32Exception();
                }
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }
    }
}
