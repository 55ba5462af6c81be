/*
 * Defines proxy access modes and a proxy description record whose fields are laid out in
 * declaration order, so it can be marshalled to native code through interop.
 */
using System;
using System.Dynamic;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.InteropServices;

namespace acad_bimtools.Common.Proxy
{
    public enum InternetOpenType
    {
        PreConfig = 0,
        Direct = 1,
        Proxy = 3,
        PreConfigWithNoAutoProxy = 4
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct InternetProxyInfo
    {
        public InternetOpenType AccessType;
        public String ProxyAddress;
        public String ProxyBypass;
    }
}
