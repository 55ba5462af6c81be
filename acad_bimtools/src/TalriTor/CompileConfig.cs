/*
 * Fixed build settings: a tab title, a brand identifier, version parts and on/off flags for
 * features such as cadastre, sandwiches, details and signing. Because these are constants, their
 * values are baked into each caller at compile time, so changing one needs a rebuild.
 */
namespace TalriTor
{
    internal class CompileConfig
    {
        public const string BT_TAB = "TalriTor";
        public const string BRAND_GUID = "";

        public const int VersionMajor = 2;
        public const int VersionMinor = 6;
        public const int VersionBuild = 5857;

        public const bool HasMaterial = true;
        public const bool HasSandwiches = true;
        public const bool HasObjects = true;
        public const bool HasPalette = true;
        public const bool HasDetail = true;
        public const bool HasReport = true;
        public const bool HasDataVerification = false;
        public const bool HasCadastre = true;
        public const bool HasWindload = true;
        public const bool HasLandano = false;
        public const bool HasSettings = true;
        public const bool HasKiReal = false;
        public const bool HasMelvaTo = false;
        public const bool HasSigning = true;
        public const bool HasTeamSystem = false;
    }
}
