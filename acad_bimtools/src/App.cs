using MelroBex;
using TalriTor.Addon;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using System.CodeDom;

[assembly: ZwSoft.ZwCAD.Runtime.ExtensionApplication(typeof(acad_bimtools.App))]
namespace acad_bimtools
{
	public class App : IExtensionApplication
	{
		public static App mainApp;
		public static string UpdateZipFile { get; set; }
		public static string pluginName = "SolveRia Tools";
		public static string roomLevel = "1";
		public static string lang;
		public static string autoCADVersion;
		public static string autoCADBuild;
		public static string autoCADRelease;
		public static string userHash;

		public static System.Windows.Forms.Control syncCtrl;

		internal static TalriTor.Addon.AutoCADAddon addon;
		void SetLanguageBrand()
		{
			Config config = new Config();
			lang = config.GetProperty("lang");
			if (lang == "")
			{
				lang = "cs";
			}
		}

		static string RemoveStringDiacritics(string str)
		{
			string newstr = "";
			foreach (char c in str)
			{
				if (c == ' ' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'z'))
				{
					newstr += c.ToString();
				}
				else
				{
					newstr += "U"; newstr += "x";
					int i = (int)c;
					string hexa = i.ToString();
					newstr += hexa;
				}
			}
			return newstr;
		}
		static string GetAsciiUserName()
		{
			return RemoveStringDiacritics(Environment.UserName);
		}
		void IExtensionApplication.Initialize()
		{
			mainApp = this;
			autoCADVersion = ZwSoft.ZwCAD.ApplicationServices.Application.Version.Major.ToString() + "." + ZwSoft.ZwCAD.ApplicationServices.Application.Version.Minor.ToString();
			autoCADBuild = ZwSoft.ZwCAD.ApplicationServices.Application.Version.Build.ToString();
			autoCADRelease = ZwSoft.ZwCAD.ApplicationServices.Application.Version.ToString();
			ZWCAD.IZcadApplication zcadApp = ZwSoft.ZwCAD.ApplicationServices.Application.ZcadApplication as ZWCAD.IZcadApplication;
			_supportPath = zcadApp.Preferences.Files.SupportPath;

			string settingsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "/SolveRia/ZWCAD/" + GetAsciiUserName() + "/config.ini";
			addon = new AutoCADAddon(settingsPath);
			SetLanguageBrand();
			addon.Init("");

			syncCtrl = new System.Windows.Forms.Control();
			syncCtrl.CreateControl();
			LoadLocalizedCommands(_supportPath);
			userHash = GetUserHash();
			DeleteUpdateFiles();

			LoadZwcadIcons();

			ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.DocumentActivated += DocumentActivated;

			ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.DocumentActivated +=
							delegate (object s, DocumentCollectionEventArgs e)
							{
								addon.ProjectOpened();
							};
		}

		void DeleteUpdateFiles()
		{
			string installerDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "SolveRia", "AutoCAD", "update");
			if (Directory.Exists(installerDir))
			{
				Directory.Delete(installerDir, true);
			}
		}


		private void LoadLocalizedCommands(string supportPath)
		{
			WriteAliasesInPGPFile(supportPath);
		}

		internal void ReloadLocalization()
		{
			WriteAliasesInPGPFile(_supportPath);
		}

		private void WriteAliasesInPGPFile(string supportPath)
		{
			var paths = supportPath.Split(new[] { ';' });
			foreach (var path in paths)
			{
				var pgpfilename = GetPGPAliasesFileName();
				var filePath = path + Path.DirectorySeparatorChar + pgpfilename;
				if (File.Exists(filePath))
				{
					ChangeAliasesInPGPFile(filePath);
					break;
				}
			}
		}

		private Encoding GetEncoding(string pth)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Encoding enc = Encoding.GetEncoding(1252, new EncoderReplacementFallback(), new DecoderReplacementFallback());

			using (var sr = new StreamReader(pth, enc))
			{
				string line;
				line = sr.ReadLine();

				if (!line.Contains("cpg1252"))
				{
					if (line.Contains(@"\pca"))
						enc = Encoding.GetEncoding(850, new EncoderReplacementFallback(), new DecoderReplacementFallback());
					else if (line.Contains(@"\pc"))
						enc = Encoding.GetEncoding(437, new EncoderReplacementFallback(), new DecoderReplacementFallback());
					else
						enc = Encoding.GetEncoding("ISO-8859-1", new EncoderReplacementFallback(), new DecoderReplacementFallback());
				}
			}
			return enc;
		}

		private void ChangeAliasesInPGPFile(string pth)
		{
			try
			{
				if (System.IO.File.Exists(pth))
				{
					byte[] fileBytes = File.ReadAllBytes(pth);

					var resultBytes = RemoveOldPartAliasesByte(fileBytes);

					string ss = kStartTag + "\r\n";
					ss = AddNewAliases(ss);
					ss += kEndTag + "\r\n";
					ASCIIEncoding enc = new ASCIIEncoding();
					byte[] ssBytes = enc.GetBytes(ss);
					if (resultBytes.Length == 0 || resultBytes[resultBytes.Length - 1] != '\n') // the block is written over the file's last line end
						resultBytes = resultBytes.Concat(enc.GetBytes("\r\n")).ToArray();
					int oldSize = resultBytes.Length;
					Array.Resize<byte>(ref resultBytes, resultBytes.Length + ssBytes.Length - 1);
					Array.Copy(ssBytes, 0, resultBytes, oldSize - 1, ssBytes.Length);
					File.WriteAllBytes(pth, resultBytes);
				}
			}
			catch (System.Exception ex)
			{ }
		}

		public static IEnumerable<int> PatternAt(byte[] source, byte[] pattern)
		{
			for (int i = 0; i < source.Length; i++)
			{
				if (source.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
				{
					yield return i;
				}
			}
		}

		byte[] RemoveOldPartAliasesByte(byte[] fileBytes)
		{
			byte[] result = new byte[fileBytes.Length];


			byte[] startBytes = Encoding.ASCII.GetBytes(kStartTag);
			byte[] endBytes = Encoding.ASCII.GetBytes(kEndTag);

			var startIndexies = PatternAt(fileBytes, startBytes);
			var endIndexies = PatternAt(fileBytes, endBytes);
			if (startIndexies.Count() > 0 && endIndexies.Count() > 0)
			{
				int startIndex = startIndexies.ElementAt(0);
				int endIndex = endIndexies.ElementAt(0);

				Array.Copy(fileBytes, 0, result, 0, startIndex - 1);

				Array.Copy(fileBytes, endIndex + endBytes.Length, result, startIndex - 1, fileBytes.Length - endIndex - endBytes.Length);
				Array.Resize<byte>(ref result, startIndex - 1 + fileBytes.Length - endIndex - endBytes.Length);

				return result;
			}

			return fileBytes;
		}
		string kEndTag = "; END OF SolveRia localized aliases -- DO NOT EDIT";
		string kStartTag = "\n; SolveRia localized aliases  -- DO NOT EDIT";
		private string AddNewAliases(string txt)
		{
			if (LocalizationManager.GetLang().iShortCode == "cs")
			{
				txt += AddAlias(true, "KATASTR", "BTCADASTRE");
				txt += AddAlias(true, "DETAILY", "BTDETAILS");
				txt += AddAlias(true, "SENDVICE", "BTSANDWICHES");
				txt += AddAlias(true, "RAZITKO", "BTELECTRONICSIGNATURE");
				txt += AddAlias(true, "PARCELA", "BTPARCEL");
				txt += AddAlias(true, "MISTNOST", "BTROOMTAG");
				txt += AddAlias(true, "TABMISTNOST", "BTTABROOM");
			}
			else
			{
				txt += AddAlias(true, "CADASTRE", "BTCADASTRE");
				txt += AddAlias(true, "DETAILS", "BTDETAILS");
				txt += AddAlias(true, "SANDWICHES", "BTSANDWICHES");
			}
			return txt;
		}

		private string RemoveOldPartAliases(string txt)
		{
			if (txt.Contains(kStartTag))
			{
				var bi = txt.LastIndexOf(kStartTag);
				var ei = txt.LastIndexOf(kEndTag);
				txt = txt.Remove(bi, ei - bi + kEndTag.Length + 2);
			}
			return txt;
		}

		private string AddAlias(bool hascommand, string commandAlias, string commandOriginal)
		{
			if (hascommand)
			{
				return commandAlias + ",            *" + commandOriginal + "\r\n";
			}
			else
				return "";
		}

		string _supportPath = "";

		private string GetPGPAliasesFileName()
		{
			{
				return "ZWCAD.pgp";
			}
		}

		private void LoadLocalizedCommandsFromDLL()
		{
			var dataDir = System.IO.Path.GetFullPath(System.IO.Path.Combine(Settings.Instance.PluginsProgramDir, Settings.Instance.PluginDir, ("Contents\\Appx64\\locccc-bimtools-2020x64")));
			string locpath = dataDir + LocalizationManager.GetLang().iShortCode + ".dll";
			if (File.Exists(locpath))
			{
				var asm2 = System.Reflection.Assembly.LoadFrom(locpath);
				try
				{
					var type = asm2.GetType("acad_bimtools.MainCommands");


					var method = type.GetMethod("MyMethod", new Type[] { typeof(byte[]), typeof(int) });

					var myClass = Activator.CreateInstance(type);

					MainCommands commands = (MainCommands)myClass;
				}
				catch (System.Exception ex)
				{
					Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
				}
			}

		}
		public void DocumentActivated(object sender, DocumentCollectionEventArgs e)
		{
			if (e.Document != null)
			{

				try
				{
					using (Transaction acTrans = e.Document.Database.TransactionManager.StartTransaction())
					{
						acad_bimtools.Room.RoomManager.ReloadExtensionDictionary(e.Document, acTrans);
					}
				}
				catch (System.Exception ex)
				{
					Console.WriteLine(ex.ToString());
				}
			}
		}

		void IExtensionApplication.Terminate()
		{
			addon.CloseCefWindow();
			addon.Dispose();
		}
 
		private static string ComputeMd5LowerHex(string s)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] input = Encoding.Unicode.GetBytes(s ?? string.Empty);
				byte[] hash = md5.ComputeHash(input);
				var sb = new StringBuilder(hash.Length * 2);
				for (int i = 0; i < hash.Length; i++) sb.Append(hash[i].ToString("x2"));
				return sb.ToString();
			}
		}

		private string GetUserHash()
		{
			try
			{
				// CPU ProcessorId
				Type searcherType = Type.GetType("System.Management.ManagementObjectSearcher, System.Management", false);
				Type classType = Type.GetType("System.Management.ManagementClass, System.Management", false);
				if (searcherType != null && classType != null)
				{
					string cpu = null;
					string bios = null;

					// ProcessorId
					try
					{
						using (var s = Activator.CreateInstance(searcherType, new object[] { "SELECT ProcessorId FROM Win32_Processor" }) as IDisposable)
						{
							var getMethod = searcherType.GetMethod("Get");
							var results = getMethod?.Invoke(s, null) as IEnumerable;
							if (results != null)
							{
								foreach (var mo in results)
								{
									var moType = mo.GetType();
									var props = moType.GetProperty("Properties")?.GetValue(mo);
									var coll = props?.GetType().GetMethod("get_Item")?.Invoke(props, new object[] { "ProcessorId" });
									var val = coll?.GetType().GetProperty("Value")?.GetValue(coll);
									cpu = val?.ToString();
									if (!string.IsNullOrEmpty(cpu)) break;
								}
							}
						}
					}
					catch { }

					// BaseBoard SerialNumber
					try
					{
						using (var s = Activator.CreateInstance(searcherType, new object[] { "SELECT SerialNumber FROM Win32_BaseBoard" }) as IDisposable)
						{
							var getMethod = searcherType.GetMethod("Get");
							var results = getMethod?.Invoke(s, null) as IEnumerable;
							if (results != null)
							{
								foreach (var mo in results)
								{
									var moType = mo.GetType();
									var props = moType.GetProperty("Properties")?.GetValue(mo);
									var coll = props?.GetType().GetMethod("get_Item")?.Invoke(props, new object[] { "SerialNumber" });
									var val = coll?.GetType().GetProperty("Value")?.GetValue(coll);
									bios = val?.ToString();
									if (!string.IsNullOrEmpty(bios)) break;
								}
							}
						}
					}
					catch { }

					var stable = (bios ?? "") + (cpu ?? "");
					if (!string.IsNullOrEmpty(stable)) return ComputeMd5LowerHex(stable);
				}

				// not-via-WMI best-effort
				string machineGuid = null;
				try
				{
					using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
					using (var key = baseKey?.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", false))
						machineGuid = key?.GetValue("MachineGuid") as string;

					if (string.IsNullOrEmpty(machineGuid))
					{
						using (var baseKey32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
						using (var key32 = baseKey32?.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", false))
							machineGuid = key32?.GetValue("MachineGuid") as string;
					}
				}
				catch { }

				// not-via-WMI fallback
				var s2 = string.Join("|", new[]
				{
		 machineGuid ?? "",
		 Environment.MachineName ?? "",
		 Environment.UserDomainName ?? "",
		 RemoveStringDiacritics(Environment.UserName ?? "")
		});
				if (!string.IsNullOrWhiteSpace(s2)) return ComputeMd5LowerHex(s2);

				return ComputeMd5LowerHex("fallback|" + DateTime.UtcNow.Date.ToString("yyyyMMdd"));
			}
			catch
			{
				return string.Empty;
			}
		}

		private void LoadZwcadIcons()
		{

            string target_name = string.Format("SOLVERIA_V2_{0}", lang).ToUpper();
			//Clean MenuGroup
			ZWCAD.IZcadMenuGroups m = Application.MenuGroups as ZWCAD.IZcadMenuGroups;
			bool LangGrpFound = false;
			ZWCAD.ZcadMenuGroups last = null;
			List<ZWCAD.ZcadMenuGroup> talritorgroups = new List<ZWCAD.ZcadMenuGroup>();
			foreach (ZWCAD.ZcadMenuGroup g in m)
			{
				if (g != null)
				{
					string currname = g.Name;
					if (g.Name.StartsWith("SOLVERIA") || (g.Name == "BT_TOOLS"))
					{
						if (g.Name != target_name)
						{
							talritorgroups.Add(g);
						}
					}
					if (currname == target_name.ToUpper())
					{
						LangGrpFound = true;
					}
				}
			}
			foreach (var g in talritorgroups)
			{
				if (g != null)
				{
					string currname = g.Name;
					try
					{
						g.Unload();
					}
					catch { }
				}
			}

			if (Settings.Instance.Version != "2017")
			{
				//Load new submenu
				if (!LangGrpFound)
				{
					//Tento kod zajistuje spravne nacteni menu bez ohledu primo na verzi zwcad
					for (int i = 0; i < 2; i++)
					{
						string tmp_lang = lang; //on the second pass fall back to another language: Czech for Slovak, German otherwise
                        if (i > 0)
						{
							if (tmp_lang == "sk")
								tmp_lang = "cs";
							else tmp_lang = "de";
						}
						try
						{
							string filepath = Settings.Instance.getCuixFile(tmp_lang);
							Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + filepath);
							m.Load(filepath, System.Type.Missing);
							break;
						}
						catch
						{
							try
							{
								string filepath = Settings.Instance.getZWMenuFile(tmp_lang);
								Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + filepath);
								m.Load(filepath, System.Type.Missing);
								break;
							}
							catch (System.Exception ex)
							{
								Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + LocalizationManager.GetString("ErrIconsNotLoaded"));
							}
						}
					}
				}
			}
			else
			{
				if (!LangGrpFound)
				{
					//Tento kod zajistuje spravne nacteni menu bez ohledu primo na verzi zwcad
					try
					{
						m.Load(Settings.Instance.getZWMenuFile(lang), System.Type.Missing);
					}
					catch
					{
						Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + LocalizationManager.GetString("ErrIconsNotLoaded"));
					}
				}
			}
		}

	}
}
