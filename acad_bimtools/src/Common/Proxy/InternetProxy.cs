/*
 * Holds a proxy's access type, address and bypass string, with the access-type codes fixed to
 * explicit integer values.
 */
namespace acad_bimtools.Common.Proxy
{
    public struct InternetProxyInfo
    {
        public InternetOpenType AccessType;

        public string ProxyAddress;

        public string ProxyBypass;
    }

    public enum InternetOpenType : int
    {
        PreConfig = 0,
        Direct = 1,
        Proxy = 3,
        PreConfigWithNoAutoProxy = 4
    }
}
