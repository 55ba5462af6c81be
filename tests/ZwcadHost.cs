using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// Runs the stand-in ZWCAD program (stubs/zwcad, built with the solution) with the plug-in, typed as a user does.
// The addon config is the plug-in's own file (<CommonApplicationData>/SolveRia/ZWCAD/<user>/config.ini), so the
// tests that use it run one after another.
[CollectionDefinition("zwcad", DisableParallelization = true)]
public class ZwcadCollection { }

public class ZwcadHost : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "zwcad-" + Guid.NewGuid().ToString("N"));
	private readonly string configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
		"SolveRia", "ZWCAD", Environment.UserName, "config.ini");
	private readonly string savedConfig;

	public ZwcadHost(string config = "lang=cs\n")
	{
		Directory.CreateDirectory(Folder);
		Directory.CreateDirectory(Path.GetDirectoryName(configFile));
		// The existing config is kept and written back in Dispose, because this path is the
		// plug-in's real config for the current user.
		savedConfig = File.Exists(configFile) ? File.ReadAllText(configFile) : null;
		// <catalogue> in the given config becomes this host's catalogue folder.
		File.WriteAllText(configFile, config.Replace("<catalogue>", Catalogue));
	}

	// the catalogue folder of the core's stand-in: <Catalogue>/<module id>/ holds the files a module "downloads"
	public string Catalogue => Path.Combine(Folder, "catalogue");

	public string Module(int id)
	{
		string path = Path.Combine(Catalogue, id.ToString());
		Directory.CreateDirectory(path);
		return path;
	}

	/// <summary>
	/// Kept as a full path because its file URL goes into the hash that names UserConfig.
	/// </summary>
	private static readonly string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs", "zwcad", "bin", "Debug", "zwcad.exe"));

	// the program's Properties.Settings file, where Mono keeps it (its folder named by the hash of the exe's URL)
	public string UserConfig => Path.Combine(Folder, "data", "ZwcadHost", "zwcad.exe_Url_" +
		string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("file://" + exe)).Select(b => b.ToString("x2"))), "user.config");

	// path: a folder put first on the program's PATH
	public string Run(string input, string path = null)
	{
		var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
		{
			UseShellExecute = false,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = Folder
		};
		// Every run keeps its config and data under Folder. Runs share state only through that
		// folder and config.ini.
		start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Folder, "config");
		start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Folder, "data");
		if (path != null)
			start.EnvironmentVariables["PATH"] = path + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
		using (Process zwcad = Process.Start(start))
		{
			// Output is read while the input is written. Reading only after exit could deadlock
			// once the pipe buffer fills.
			var output = zwcad.StandardOutput.ReadToEndAsync();
			zwcad.StandardInput.Write(input);
			// Closing stdin ends the typed input, so a prompt still waiting reads end of file.
			zwcad.StandardInput.Close();
			// a dialog that waits for a person would hold the program: end it, the test then fails on its output
			if (!zwcad.WaitForExit(120000))
				zwcad.Kill();
			// The wait without a timeout, after a possible Kill, lets the process and its
			// redirected output finish before the result is taken.
			zwcad.WaitForExit();
			return output.Result;
		}
	}

	public void Dispose()
	{
		if (savedConfig != null)
			File.WriteAllText(configFile, savedConfig);
		else
			File.Delete(configFile);
		// The recursive delete removes the catalogue, drawings and configs of every run.
		Directory.Delete(Folder, true);
	}
}
