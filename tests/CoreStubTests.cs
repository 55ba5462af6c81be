using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelroBex;
using Xunit;

// MelroBex's Addon driven through the native core (libSolveRia_Common.so beside the tests)
public class CoreStubTests : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));

	private class CatalogueAddon : Addon
	{
		public string[] Files;
		public bool Completed;
		public readonly List<string> Progress = new List<string>();

		public CatalogueAddon(string configFile) : base(false, false, 10, new BTVersion { major = 2, minor = 6, build = 5857 }, configFile) { }

		protected override void ProcessFilesOfDirectory(string aPath, StringCompletedCallback aCallback)
		{
			Files = Directory.GetFiles(aPath).Select(Path.GetFileName).OrderBy(f => f).ToArray();
			aCallback.Completed("processed", 0);
		}

		protected override void ProcessCompleted() { Completed = true; }

		protected override ProgressWindow CreateProgressWindow(IntPtr mainWindow) { return new RecordingProgressWindow(Progress); }
	}

	private class RecordingProgressWindow : ProgressWindow
	{
		private readonly List<string> log;
		public RecordingProgressWindow(List<string> log) { this.log = log; }
		protected override int Show(string aTitle, int aPhases) { log.Add("show " + aTitle + " " + aPhases); return 0; }
		protected override int NewPhase(string aPhaseTitle) { log.Add("phase " + aPhaseTitle); return 0; }
		protected override bool SetValue(double aValue, double aMinValue, double aMaxValue) { log.Add("value " + aValue + "/" + aMaxValue); return true; }
		protected override int Hide() { log.Add("hide"); return 0; }
	}

	private CatalogueAddon CreateAddon()
	{
		string module = Path.Combine(folder, "catalogue", ((int)Addon.AddonCommand.Cadastre).ToString());
		Directory.CreateDirectory(module);
		File.WriteAllText(Path.Combine(module, "parcels.svg"), "<svg/>");
		File.WriteAllText(Path.Combine(module, "parcels.transform"), "10,20");
		string config = Path.Combine(folder, "config.ini");
		File.WriteAllText(config, "lang=cs\ncatalogue=" + Path.Combine(folder, "catalogue") + "\n");
		return new CatalogueAddon(config);
	}

	[Fact]
	public void ModuleFolderIsDownloadedAndProcessed()
	{
		using (CatalogueAddon addon = CreateAddon())
		{
			addon.ExecuteAddonCommand(Addon.AddonCommand.Cadastre);

			Assert.Equal(new[] { "parcels.svg", "parcels.transform" }, addon.Files);
			Assert.True(addon.Completed);
			Assert.Equal(new[] { "show Cadastre 1", "phase Downloading", "value 0/1", "value 1/1", "hide" }, addon.Progress);
		}
	}

	[Fact]
	public void ModuleWithoutFolderCallsNothingBack()
	{
		using (CatalogueAddon addon = CreateAddon())
		{
			addon.ExecuteAddonCommand(Addon.AddonCommand.SigningTool);

			Assert.Null(addon.Files);
			Assert.False(addon.Completed);
			Assert.Empty(addon.Progress);
		}
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}
}
