/*
 * Holds the attributes read from a bundle's package manifest plus that manifest's path. ToString
 * keeps the default type-name text.
 */
namespace acad_bimtools.PluginUpdater
{
    public class Plugin
    {
        public string Author { get; set; }
        public string AutodeskProduct { get; set; }
        public string Name { get; set; }
        public string AppVersion { get; set; }
        public string ProductCode { get; set; }
        public string UpgradeCode { get; set; }
        public string XmlFile { get; set; }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
