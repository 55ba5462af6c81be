/*
 * Command names registered for each feature, held as string constants. Because they are const,
 * their values are copied into callers at build time, so renaming one means rebuilding those
 * callers.
 */
namespace TalriTor
{
    class CommandConfig
    {
        public const string Katastr = "BTCADASTRE";
        public const string Detaily = "BTDETAILS";
        public const string Sendvice = "BTSANDWICHES";
        public const string Parcela = "BTPARCEL";
       
        public const string ElectronicSignature = "BTELECTRONICSIGNATURE";
        public const string BTNastavLocal = "BTSETTINGS_LOCAL";
        public const string BTNastavServer = "BTSETTINGS";

        public const string Mistnost = "BTROOMTAG";
        public const string Tabmist = "BTTABROOM";
    }
}
