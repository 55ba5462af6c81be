using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace acad_bimtools.Common.Proxy
{
    public class ProxyConfig
    {
        private const UInt32 INTERNET_OPTION_PROXY = 38;

        [DllImport("wininet.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern Boolean InternetQueryOption(
            [In] IntPtr hInternet,
            UInt32 dwOption,
            IntPtr lpBuffer,
            ref Int32 lpdwBufferLength);

        /// <summary>
        /// Two-call pattern: the first call only reports the needed size in bufferSize, and its
        /// false result is expected and ignored. Only the second call's failure throws
        /// Win32Exception, carrying the last error, which is kept because SetLastError is true. The
        /// buffer is freed on every path, after PtrToStructure has copied the structure out.
        /// </summary>
        public static InternetProxyInfo GetProxyInformation()
        {
            Int32 bufferSize = 0; //buffersize to use when querying InternetQueryOption

            //first, call InternetQueryOption to see if there is proxy server info
            InternetQueryOption(
            IntPtr.Zero,
            INTERNET_OPTION_PROXY,
            IntPtr.Zero, //lpBuffer
                        ref bufferSize); //lpdwBufferLength

            IntPtr resultPtr = IntPtr.Zero; //resultPtr -> used to point to the memory holding the information

            try
            {
                //allocate some memory to point to and set the bufferSize to the size of the class
                resultPtr = Marshal.AllocHGlobal(bufferSize);

                if (InternetQueryOption(
                   IntPtr.Zero,
                   INTERNET_OPTION_PROXY,                   //dwOption
                    resultPtr,
                ref bufferSize)) //lpdwBufferLength
                {
                    return (InternetProxyInfo)Marshal.PtrToStructure(resultPtr, typeof(InternetProxyInfo));
                }
                else
                {
                    //otherwise, there was an error - throw exception containing last error
                    throw new Win32Exception();
                }
            }
            finally
            {
                //make sure we free memory up we allocated
                if (resultPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(resultPtr);
                }
            }
        }
    }
}
