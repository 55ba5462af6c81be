/*
 * Finds plugin bundles on disk, reads each one's package manifest into a Plugin object, and
 * launches an external updater with a downloaded archive. Single-bundle lookups check the
 * program-data plugins folder before the app-data folder. GetPlugins scans the root folder passed
 * to the constructor. UpdatePlugin returns as soon as the updater has started, without waiting for
 * it to finish.
 */
using MelroBex;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace acad_bimtools.PluginUpdater
{
    public class PluginManager
    {
        /// <summary>
        /// Manifest file name looked up inside each bundle folder.
        /// </summary>
        const string PACKAGE_XML = "PackageContents.xml";
        /// <summary>
        /// Root that GetPlugins scans. The parameterless constructor leaves it null, and then
        /// GetPlugins throws on first enumeration because Directory.GetDirectories rejects a null
        /// path.
        /// </summary>
        private string rootDir;

        public PluginManager()
        { }

        public PluginManager(string rootDir)
        {
            this.rootDir = rootDir;
        }

        /// <summary>
        /// The argument set depends on the exact, case-sensitive extension of the updater path.
        /// ".zip" adds the plugins directory as a fourth quoted argument, ".exe" passes three, and
        /// any other extension throws. Example: with zipFile "pkg.zip" and lang "en", an .exe
        /// updater gets "pkg.zip" ZWCAD en.
        /// </summary>
        public void UpdatePlugin(string zipFile)
        {
            Process p = new Process();

            p.StartInfo.FileName = Settings.Instance.UpdaterApp;
            if (!File.Exists(p.StartInfo.FileName))
                throw new FileNotFoundException(LocalizationManager.GetString("STR_PROBLEM_WHILE_UPDATE", '\n') + " (1)");

            FileInfo fi = new FileInfo(Settings.Instance.UpdaterApp);
            if (fi.Extension == ".zip")
                p.StartInfo.Arguments = string.Format("\"{0}\" {1} {2} \"{3}\"", zipFile, "ACAD", App.lang, GetPluginsDir());
            else if (fi.Extension == ".exe")
                p.StartInfo.Arguments = string.Format("\"{0}\" {1} {2}", zipFile, "ZWCAD", App.lang);
            else
                throw new FileFormatException(LocalizationManager.GetString("STR_PROBLEM_WHILE_UPDATE", '\n') + " (2)");
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            p.BeginOutputReadLine(); // drain the redirected output, or a full pipe stops the updater
        }

        /// <summary>
        /// Lazy: nothing is read until enumeration. Each top-level "*.bundle" folder with a
        /// manifest yields one item, which is null if the manifest has no ApplicationPackage node.
        /// Folders without a manifest are skipped.
        /// </summary>
        public IEnumerable<Plugin> GetPlugins()
        {
            string[] dirs = Directory.GetDirectories(rootDir, "*.bundle", System.IO.SearchOption.TopDirectoryOnly);
            foreach (var dir in dirs)
            {
                string packageFile = dir + @"\" + PACKAGE_XML;
                if (File.Exists(packageFile))
                {
                    yield return GetPluginFromPackage(packageFile);
                }
            }
        }

        /// <summary>
        /// Paths are joined by plain concatenation, so PluginsProgramDir must end with a separator
        /// for the manifest check to find the file.
        /// </summary>
        private string GetPluginsDir()
        {
            string programDataPlugin = Settings.Instance.PluginsProgramDir + Settings.Instance.PluginDir + @"\" + PACKAGE_XML;
            if (File.Exists(programDataPlugin))
            {
                return Settings.Instance.PluginsProgramDir;
            }
            else
            {
                return Settings.Instance.PluginsAppDir;
            }
        }

        /// <summary>
        /// bundleName - Settings.Instance.PluginDir
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public Plugin GetPlugin(string bundleName)
        {
            // Returns null when neither manifest exists. When both exist, the program-data copy
            // wins.
            Plugin plugin = null;
            // ჯერ ვამოწმებთ Program Data-ზე
            string programDataPlugin = Settings.Instance.PluginsProgramDir + bundleName + @"\" + PACKAGE_XML;
            // შემდგომ ოფსაიტ შემთხვევაში აპ დატა-ში
            string appDataPlugin = Settings.Instance.PluginsAppDir + bundleName + @"\" + PACKAGE_XML;
            if (File.Exists(programDataPlugin))
            {
                plugin = GetPluginFromPackage(programDataPlugin);
            }
            else if (File.Exists(appDataPlugin))
            {
                plugin = GetPluginFromPackage(appDataPlugin);
            }
            return plugin;
        }

        /// <summary>
        /// Stops at the first node named ApplicationPackage and fills the fields from its
        /// attributes; any missing attribute is null. Returns null if no such node exists. The
        /// using block disposes the reader even on the early return.
        /// </summary>
        private Plugin GetPluginFromPackage(string fileName)
        {
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                while (reader.Read())
                {
                    if (reader.Name == "ApplicationPackage")
                    {
                        Plugin obj = new Plugin();
                        obj.AppVersion = reader.GetAttribute("AppVersion");
                        obj.AutodeskProduct = reader.GetAttribute("AutodeskProduct");
                        obj.Author = reader.GetAttribute("Author");
                        obj.Name = reader.GetAttribute("Name");
                        obj.ProductCode = reader.GetAttribute("ProductCode");
                        obj.UpgradeCode = reader.GetAttribute("UpgradeCode");
                        obj.XmlFile = fileName;
                        return obj;
                    }
                }
            }
            return null;
        }
    }
}
