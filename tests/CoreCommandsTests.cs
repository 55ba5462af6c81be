/*
 * Runs the ZWCAD host process through ZwcadHost.Run with typed command scripts and checks its
 * console output, and also creates two plug-in classes from the acad_bimtools assembly by
 * reflection to drive them directly. The "zwcad" collection makes these tests run one after
 * another with the other tests that rewrite the shared addon config file.
 */
using System;
using System.IO;
using System.Linq;
using MelroBex;
using Xunit;

// The commands served by the native core: Settings module, signing tool, addon info, progress window, proxy login
[Collection("zwcad")]
public class CoreCommandsTests
{
	[Fact]
	public void ProjectSettingsAreSavedIntoTheDrawing()
	{
		// ZwcadHost replaces the <catalogue> placeholder with its own catalogue folder before
		// writing the config.
		using (var zwcad = new ZwcadHost("lang=cs\ncatalogue=<catalogue>\n"))
		{
			// Module creates the folder for this id under the catalogue, so the JSON is in place
			// before the first run reads it.
			string json = Path.Combine(zwcad.Module(7456784), "project_settings.json");
			File.WriteAllText(json, "{\"units\":\"mm\",\"north\":12.5}");
			string output = zwcad.Run("BTSETTINGS\nSAVEAS project.dwg\nQUIT\n");
			// Deleting the JSON before reopening means the settings in the second output can only
			// come from the saved drawing.
			File.Delete(json);
			string reopened = zwcad.Run("OPEN project.dwg\nBTSETTINGS\nQUIT\n");

			// The first BTSETTINGS runs before the save and reports an empty object.
			Assert.Contains("project settings (0): {}", output);
			Assert.Contains("project settings saved from " + json + " (0)", output);
			Assert.Contains("project settings (0): {\"units\":\"mm\",\"north\":12.5}", reopened);
		}
	}

	[Fact]
	public void SigningToolOpensWithTheAddonInfo()
	{
		using (var zwcad = new ZwcadHost())
		{
			string output = zwcad.Run("BTELECTRONICSIGNATURE\nLIST\nQUIT\n");

			Assert.Contains("addon info: {\"BUILD\":\"6.8.2019\",\"NAME\":\"SolveRia Tools\",\"SERVER\":\"ZWCAD\",\"SERVER_BUILD\":\"0\"," +
				"\"SERVER_LANGUAGE\":\"CS\",\"SERVER_RELEASE\":\"23.0.0.0\",\"SERVER_VERSION\":\"23.0\",\"VERSION\":5957}", output);
			Assert.Contains("opened Signing Tool (7845648)", output);
			// LIST prints entities with their handles, so no "Handle =" line shows that opening
			// the signing tool added nothing to the drawing.
			Assert.DoesNotContain("Handle =", output);
		}
	}

	[Fact]
	public void SavedProxyCredentialsAnswerWithoutDialog()
	{
		using (var zwcad = new ZwcadHost("lang=cs\ncatalogue=<catalogue>\nproxy=http://proxy.example:3128\n"))
		{
			// One sandwich XML in the module folder, so the download reports exactly one file.
			File.WriteAllText(Path.Combine(zwcad.Module(7163747), "wall.xml"), "<Sandwich><Name>Wall</Name><Scale>1</Scale><TotalWidth>300</TotalWidth>" +
				"<Materials><Material><Name>Brick</Name><Width>300</Width></Material></Materials></Sandwich>");
			string config = zwcad.UserConfig;
			Directory.CreateDirectory(Path.GetDirectoryName(config));
			// The saved proxy settings are written where the program reads its own settings,
			// before the run that needs them.
			File.WriteAllText(config, "<configuration><configSections><sectionGroup name=\"userSettings\" type=\"System.Configuration.UserSettingsGroup, System\">" +
				"<section name=\"acad_bimtools.Properties.Settings\" type=\"System.Configuration.ClientSettingsSection, System\" /></sectionGroup></configSections>" +
				"<userSettings><acad_bimtools.Properties.Settings><setting name=\"ProxyAddress\" serializeAs=\"String\"><value>http://proxy.example:3128</value></setting>" +
				"<setting name=\"ProxyUsername\" serializeAs=\"String\"><value>jnovak</value></setting>" +
				"<setting name=\"ProxyPassword\" serializeAs=\"String\"><value>s3cret</value></setting></acad_bimtools.Properties.Settings></userSettings></configuration>");

			// If a login dialog opened here, the run would block until ZwcadHost kills it after
			// the timeout, and the login line would be missing.
			string output = zwcad.Run("BTSANDWICHES\n0,0\nQUIT\n");

			Assert.Contains("proxy http://proxy.example:3128: logged in as jnovak", output);
			Assert.Contains("downloaded 1 file(s) of Sandwiches", output);
			Assert.Contains("completed 0", output);
		}
	}

	[Fact]
	public void ProxyDialogAnswersOkAndCancel()
	{
		// The same dialog is checked twice, closed once by its accept button and once by its
		// cancel button.
		foreach (bool ok in new[] { true, false })
			using (dynamic form = Activator.CreateInstance(Type.GetType("TalriTor.Catalogues.Forms.ProxyLoginForm, acad_bimtools"), "http://proxy.example:3128"))
			{
				// ShowDialog blocks until the form closes, so the fields are filled and the button
				// is pressed from the Shown event.
				form.Shown += (EventHandler)((s, e) =>
				{
					foreach (dynamic control in form.Controls)
						if (control.GetType().Name == "TextBox")
							control.Text = control.TabIndex == 0 ? "jnovak" : "s3cret";
						else if (control.GetType().Name == "CheckBox")
							control.Checked = true;
					(ok ? form.AcceptButton : form.CancelButton).PerformClick();
				});

				Assert.Equal(ok ? "OK" : "Cancel", (string)form.ShowDialog().ToString());
				// The typed values stay readable after either button closed the dialog.
				Assert.Equal("jnovak s3cret True", (string)(form.Username + " " + form.Password + " " + form.Remember));
			}
	}

	[Fact]
	public void ProgressWindowKeepsOneFormAndClampsItsValue()
	{
		// The type is loaded by name from the acad_bimtools assembly and built with the argument
		// true.
		var window = (ProgressWindow)Activator.CreateInstance(Type.GetType("TalriTor.Addon.ProgressWindow, acad_bimtools"), true);
		// ProgressForm is read by reflection after each command to check which form instance the
		// window holds.
		var form = window.GetType().GetProperty("ProgressForm");

		window.HandleCommand(new ProgressWindowInfo { iTitle = "Sandwiches", iPhases = 2 }, ProgressWindow.KCommandShow);
		window.HandleCommand(new ProgressWindowInfo { iTitle = "Downloading" }, ProgressWindow.KCommandNewPhase);
		dynamic first = form.GetValue(window);
		window.HandleCommand(new ProgressWindowInfo { iTitle = "Unpacking" }, ProgressWindow.KCommandNewPhase);
		window.HandleCommand(new ProgressWindowInfo { iValue = 0.02, iMaxValue = 1 }, ProgressWindow.KCommandSetValue);

		// The form keeps the title given to Show even after two new phases.
		Assert.Equal("Sandwiches", (string)first.Text);
		// New phases and value updates reuse the form rather than creating another one.
		Assert.Same(first, form.GetValue(window));
		window.HandleCommand(new ProgressWindowInfo { iValue = 0.5, iMaxValue = 1 }, ProgressWindow.KCommandSetValue);
		Assert.Same(first, form.GetValue(window));
		// 1.5 of a maximum of 1 is over 100 percent, and the bar is expected to stop at 100.
		window.HandleCommand(new ProgressWindowInfo { iValue = 1.5, iMaxValue = 1 }, ProgressWindow.KCommandSetValue);
		Assert.Equal(100, ((System.Windows.Forms.Control)first).Controls.OfType<System.Windows.Forms.ProgressBar>().Single().Value);
		window.HandleCommand(new ProgressWindowInfo(), ProgressWindow.KCommandHide);
		// Hide releases the form, so the property is null afterwards.
		Assert.Null(form.GetValue(window));
	}
}
