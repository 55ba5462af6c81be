using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The plug-in run by the stand-in ZWCAD program (stubs/zwcad, built with the solution), typed as a user does
public class ZwcadHostTests : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "zwcad-" + Guid.NewGuid().ToString("N"));

	public ZwcadHostTests() { Directory.CreateDirectory(folder); }

	public void Dispose() { Directory.Delete(folder, true); }

	private string Run(string input)
	{
		string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs", "zwcad", "bin", "Debug", "zwcad.exe"));
		var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
		{
			UseShellExecute = false,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			WorkingDirectory = folder
		};
		start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(folder, "config");
		using (Process zwcad = Process.Start(start))
		{
			zwcad.StandardInput.Write(input);
			zwcad.StandardInput.Close();
			string output = zwcad.StandardOutput.ReadToEnd();
			zwcad.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void RoomTagAreaFollowsItsPolylineAfterSaveAndOpen()
	{
		string output = Run("PLINE\n0,0\n4000,0\n4000,3000\n0,3000\nC\nBTROOMTAG\nE\nKitchen\n1\n2000,1500\n" +
			"SAVEAS room.dwg\nOPEN room.dwg\nSCALE\nE\n0,0\n2\nLIST\nQUIT\n");

		Assert.Contains("NAZEV_MISTNOSTI = \"Kitchen\"", output);
		Assert.Contains("PLOCHA_MISTNOSTI = \"48,00 m", output);
		Assert.Contains("area 48000000", output);
	}
}
