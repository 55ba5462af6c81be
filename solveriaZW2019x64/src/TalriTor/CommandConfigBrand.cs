/*
 * Holds the brand suffix as one compile-time string constant.
 */
namespace TalriTor
{
    class CommandConfigBrand
    {
        public const string BrandSuffix = "";
    }
}
