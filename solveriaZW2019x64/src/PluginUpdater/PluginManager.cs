/*
 * Finds installed plugin bundles and starts an external updater for them. Bundles are folders
 * ending in .bundle whose PackageContents.xml supplies the attributes of its ApplicationPackage
 * element. GetPlugin checks the program directory before the app directory, while GetPlugins scans
 * the folder given to the constructor. UpdatePlugin launches the updater named in Settings, with
 * arguments that depend on whether that file is a .zip or an .exe.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace acad_bimtools.PluginUpdater
{
    public class PluginManager
    {
        private const string PACKAGE_XML = "PackageContents.xml";
        private string rootDir;

        public PluginManager() { }
        public PluginManager(string rootDir) {
            this.rootDir = rootDir;
        }

        /// <summary>
        /// Starts the updater and returns without waiting for it. A missing updater file throws
        /// with code (1), and any extension other than .zip or .exe throws with code (2); the
        /// extension test is an exact string match.
        /// </summary>
        public void UpdatePlugin(string zipFile)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = Settings.Instance.UpdaterApp;

            if (!File.Exists(process.StartInfo.FileName))
            {
                throw new FileNotFoundException(MelroBex.LocalizationManager.GetString("STR_PROBLEM_WHILE_UPDATE")+ " (1)");
            }

            FileInfo finfo = new FileInfo(Settings.Instance.UpdaterApp);
            if (finfo.Extension == ".zip")
            {
                // For a .zip updater, the plugin directory chosen by GetPluginsDir is passed as a
                // fourth, quoted argument.
                process.StartInfo.Arguments = string.Format("\"{0}\" {1} {2} \"{3}\"", zipFile, "ACAD", App.lang, GetPluginsDir());
            }
            else if (finfo.Extension == ".exe")
            {
                process.StartInfo.Arguments = string.Format("\"{0}\" {1} {2}", zipFile, "ZWCAD", App.lang);
            }
            else
            {
                throw new FileFormatException(MelroBex.LocalizationManager.GetString("STR_PROBLEM_WHILE_UPDATE") + " (2)");
            }

            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.BeginOutputReadLine(); // drain the redirected output, or a full pipe stops the updater
        }

        /// <summary>
        /// The directory listing runs lazily on first enumeration. Only top-level .bundle folders
        /// with a package file are yielded, and an entry is null when that file has no
        /// ApplicationPackage element.
        /// </summary>
        public IEnumerable<Plugin> GetPlugins()
        {
            string[] dirs = Directory.GetDirectories(rootDir, "*.bundle", SearchOption.TopDirectoryOnly);
            foreach (string dir in dirs)
            {
                string packageFile = dir + @"\" + PACKAGE_XML;
                if (File.Exists(packageFile))
                {
                    yield return this.GetPluginFromPackage(packageFile);
                }
            }
        }

        private string GetPluginsDir()
        {
            // Settings paths are joined by plain concatenation, so the directory settings must end
            // with a separator. The program directory is used when the current plugin's package is
            // found there.
            if (File.Exists(Settings.Instance.PluginsProgramDir + Settings.Instance.PluginDir + @"\" + PACKAGE_XML))
                return Settings.Instance.PluginsProgramDir;

            return Settings.Instance.PluginsAppDir;
        }

        /// <summary>
        /// Returns the plugin from the program directory first, then from the app directory, or
        /// null when neither holds the bundle's package file.
        /// </summary>
        public Plugin GetPlugin(string bundleName)
        {
            Plugin p = null;
            string path = Settings.Instance.PluginsProgramDir + bundleName + @"\" + PACKAGE_XML;
            string path2 = Settings.Instance.PluginsAppDir + bundleName + @"\" + PACKAGE_XML;

            if (File.Exists(path))
            {
                return GetPluginFromPackage(path);
            }
            if (File.Exists(path2))
            {
                return GetPluginFromPackage(path2);
            }

            return p;
        }

        /// <summary>
        /// Reads forward to the first node named ApplicationPackage and copies its attributes, each
        /// absent attribute giving null. Returns null when no such node exists.
        /// </summary>
        private Plugin GetPluginFromPackage(string fileName)
        {
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                while (reader.Read())
                {
                    if (reader.Name == "ApplicationPackage")
                    {
                        return new Plugin()
                        {
                            AppVersion = reader.GetAttribute("AppVersion"),
                            AutodeskProduct = reader.GetAttribute("AutodeskProduct"),
                            Author = reader.GetAttribute("Author"),
                            Name = reader.GetAttribute("Name"),
                            ProductCode = reader.GetAttribute("ProductCode"),
                            UpgradeCode = reader.GetAttribute("UpgradeCode"),
                            XmlFile = fileName
                        };
                    }
                }
            }
            return null;
        }
    }
}
