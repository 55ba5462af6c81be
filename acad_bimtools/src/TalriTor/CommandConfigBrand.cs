/*
 * Holds the brand suffix as a single compile-time string constant.
 */
namespace TalriTor
{
    internal class CommandConfigBrand
    {
        public const string BrandSuffix = "";
    }
}
