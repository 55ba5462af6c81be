using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using acad_bimtools.Setting;
using Xunit;

// BTSETTINGS_LOCAL: the local settings dialog, shown modally and answered through its own buttons
[Collection("zwcad")]
public class SettingsLocalTests
{
	// shows the dialog as the command does, lets `choose` set its controls, then presses the button (its message box is closed)
	static void RunDialog(Action<Func<string, Control>> choose, string button)
	{
		using (var form = new SettingForm())
		{
			Func<string, Control> control = name => form.Controls.Find(name, true)[0];
			// Started before the click because PerformClick may block in a modal message box. A
			// WinForms timer still ticks while that box pumps messages, so it can close the box.
			var closeMessage = new Timer { Interval = 200 };
			closeMessage.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
			form.Shown += (s, e) =>
			{
				choose(control);
				closeMessage.Start();
				((Button)control(button)).PerformClick();
			};
			form.ShowDialog();
			closeMessage.Dispose();
		}
	}

	[Fact]
	public void SavedChoicesComeBackInTheDialogAndTheNextSandwich()
	{
		using (var zwcad = new ZwcadHost(SandwichTests.Config))
		{
			string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			// Moves the dialog's user.config under this test's folder so it can be found below.
			// The old value is restored afterwards.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(zwcad.Folder, "tests"));
			string font = null;
			RunDialog(control =>
			{
				var fonts = (ComboBox)control("cbbFonts");
				Assert.Equal("1:100", ((ComboBox)control("cbbScale")).SelectedItem);
				Assert.Equal(1.0, ((ComboBox)control("cbbWidthFactor")).SelectedItem);
				Assert.True(((CheckBox)control("chbNote")).Checked);
				fonts.SelectedIndex = fonts.Items.Count - 1;
				font = (string)fonts.SelectedItem;
				((ComboBox)control("cbbWidthFactor")).SelectedItem = 0.8;
			}, "btnSave");
			// Single requires that Save wrote exactly one user.config.
			string saved = Directory.GetFiles(Path.Combine(zwcad.Folder, "tests"), "user.config", SearchOption.AllDirectories).Single();

			// Cancel stores nothing; the dialog still shows what was saved
			RunDialog(control =>
			{
				Assert.Equal(font, ((ComboBox)control("cbbFonts")).SelectedItem);
				Assert.Equal(0.8, ((ComboBox)control("cbbWidthFactor")).SelectedItem);
				((ComboBox)control("cbbWidthFactor")).SelectedItem = 0.6;
			}, "btnCancel");
			// The value 0.6 chosen before Cancel must not have reached the file.
			Assert.Contains("<value>0.8</value>", File.ReadAllText(saved));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);

			// the stand-in ZWCAD reads the same file
			Directory.CreateDirectory(Path.GetDirectoryName(zwcad.UserConfig));
			// The program reads its settings from a path named by its own exe URL hash, so the
			// saved file is copied there.
			File.Copy(saved, zwcad.UserConfig);
			SandwichTests.Download(zwcad, 1, "0.25");

			string output = zwcad.Run("BTSANDWICHES\n0,0\nLIST\nQUIT\n");

			Assert.Contains("Text style \"BT_50\":  font \"" + font + "\"  height 100  width factor 0.8", output);
			Assert.Contains("height 100  width factor 0.8  rotation 0  justify MiddleCenter", output);
		}
	}
}
