using System.Diagnostics;
using System.IO;
using System.Threading;
using acad_bimtools;
using acad_bimtools.PluginUpdater;
using Xunit;

// The plug-in's updater is started with the downloaded package, the product and the language
public class PluginUpdaterTests
{
	[Fact]
	public void UpdaterGetsThePackageProductAndLanguage()
	{
		string updater = Settings.Instance.UpdaterApp;
		string arguments = updater + ".args";
		// it writes more than a pipe holds before it records its arguments
		File.WriteAllText(updater, "#!/bin/sh\nhead -c 100000 /dev/zero && echo \"$@\" > \"$0.args\"\n");
		Process.Start("chmod", "+x \"" + updater + "\"").WaitForExit();
		try
		{
			App.lang = "de";
			// The space in the package path checks that the path reaches the updater as one
			// argument.
			new PluginManager().UpdatePlugin("/tmp/solveria update.zip");
			// Polls up to 50 times 100 ms (5 seconds) for the arguments file, then pauses so the
			// write can finish.
			for (int i = 0; i < 50 && !File.Exists(arguments); i++)
				Thread.Sleep(100);
			Thread.Sleep(200);

			Assert.Equal("/tmp/solveria update.zip ZWCAD de\n", File.ReadAllText(arguments));
		}
		finally
		{
			File.Delete(updater);
			File.Delete(arguments);
		}
	}
}
