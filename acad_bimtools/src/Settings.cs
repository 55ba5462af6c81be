/*
 * Lazily created singleton that supplies the plugin's folder paths and fixed values. Directory
 * properties end with a separator, so callers can append a file name. FilesDir, HatchDir,
 * CookiesDir and WritableResourcesDir create their folder on each read if it is missing. The
 * menu-file helpers join ResourcesDir with a language code.
 */
using System;
using System.IO;
using System.Reflection;
using ZWCAD;

namespace acad_bimtools
{
	public class Settings
	{
		private static Settings instance;
		private string locale;

		public static Settings Instance
		{
			get
			{
				// The instance is created on first access and reused afterwards.
				if (instance == null)
				{
					instance = new Settings();
				}

				return instance;
			}
		}

		private Settings()
		{
		}

		public string LangVersion
		{
			get;
			set;
		}

		public string PluginVersion
		{
			get
			{
				return "1.0";
			}
		}

		public string DefaultFont
		{
			get
			{
				return "Tahoma";
			}
		}

		private string RootResourcesDir
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SolveRia Tools") + Path.DirectorySeparatorChar;
			}
		}

		public string CurrentAssembly
		{
			get
			{
				return Assembly.GetExecutingAssembly().Location;
			}
		}

		public string CurrentAssemblyDir
		{
			get
			{
				return System.IO.Path.GetDirectoryName(CurrentAssembly) + Path.DirectorySeparatorChar;
			}
		}

		public string FilesDir
		{
			get
			{
				string path = RootResourcesDir + "Files" + Path.DirectorySeparatorChar;
				if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public string HatchDir
		{
			get
			{
				// The Support folder sits under the ROAMABLEROOTPREFIX system variable.
				string path = Path.Combine(ZwSoft.ZwCAD.ApplicationServices.Application.GetSystemVariable("ROAMABLEROOTPREFIX").ToString(), "Support") + Path.DirectorySeparatorChar;
				if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public void SetZwLocale(int localeId)
		{
			// Only 1029 maps to cs-CZ; any other id gives en-US. The locale field is written
			// nowhere else.
			switch (localeId)
			{
				case 1029:
					locale = "cs-CZ";
					break;

				default:
					locale = "en-US";
					break;
			}
		}

		public string BlocksDir
		{
			get
			{
				// This resolves to a Blocks folder beside the assembly's folder. For example, an
				// assembly in ...\Bin\ gives ...\Blocks\.
				return Path.GetFullPath(Path.Combine(CurrentAssemblyDir, "..", "Blocks")) + Path.DirectorySeparatorChar;
			}
		}

		public string CookiesDir
		{
			get
			{
				string path = RootResourcesDir + "Cookies\\zwcad\\";
				if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public string ResourcesDir
		{
			get
			{
				return Path.GetFullPath(Path.Combine(CurrentAssemblyDir, "..", "Resources")) + Path.DirectorySeparatorChar;
			}
		}
		public string WritableResourcesDir
		{
			get
			{
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SolveRia", "AutoCAD", "Resources") + "\\";
				if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public string PluginsAppDir
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Autodesk\\ApplicationPlugins\\";
			}
		}

		public string PluginsProgramDir
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Autodesk\\ApplicationPlugins\\";
			}
		}

		public string UpdaterApp
		{
			get
			{
				return CurrentAssemblyDir + "solveria-updater.exe";
			}
		}

		public string PluginDir
		{
			get
			{
				return "solveria-acad-tools.bundle";
			}
		}

		public string getZWMenuFile(string lang)
		{
			return ResourcesDir + string.Format("solveria_{0}.mnu", lang);
		}

		public string getCuixFile(string lang)
		{
			// ToUpper applies to the whole file name, so lang "cs" gives SOLVERIA_V2_CS.CUIX. The
			// .mnu name from getZWMenuFile keeps lang's case.
			return ResourcesDir + string.Format("solveria_v2_{0}.cuix", lang).ToUpper();
		}

		/// <summary>
		/// This value is fixed at "2023", so App's check against "2017" takes the branch that tries
		/// the .cuix file and then the .mnu file.
		/// </summary>
		public string Version
		{
			get
			{
				return "2023";
			}
		}
	}
}
