using System;
using System.IO;
using System.Linq;
using Xunit;

// The plug-in's start in the stand-in ZWCAD: menu group and localized aliases in ZWCAD.pgp
[Collection("zwcad")]
public class StartTests
{
	const string Pgp = ";  ZWCAD Program Parameters File\r\nA,         *ARC\r\nL,         *LINE\r\n";

	static string Aliases(params string[] aliases) => Pgp + "; SolveRia localized aliases  -- DO NOT EDIT\r\n" +
		string.Concat(aliases.Select(a => a.Split('=')[0] + ",            *" + a.Split('=')[1] + "\r\n")) +
		"; END OF SolveRia localized aliases -- DO NOT EDIT\r\n";

	[Fact]
	public void AliasesAreWrittenOnceAndFollowTheLanguage()
	{
		using (var zwcad = new ZwcadHost())
		{
			string support = Path.Combine(zwcad.Folder, "config", "ZWSoft", "ZWCAD", "2023", "en-US", "Support");
			string pgp = Path.Combine(support, "ZWCAD.pgp");
			Directory.CreateDirectory(support);
			File.WriteAllText(pgp, Pgp);

			string output = "";
			for (int i = 0; i < 3; i++)
				output = zwcad.Run("QUIT\n");

			string menu = output.Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("solveria_cs.mnu"));
			Assert.Contains("***MENUGROUP=SOLVERIA_V2_CS", File.ReadAllText(menu));
			Assert.DoesNotContain("ErrIconsNotLoaded", output);
			Assert.Equal(Aliases("KATASTR=BTCADASTRE", "DETAILY=BTDETAILS", "SENDVICE=BTSANDWICHES", "RAZITKO=BTELECTRONICSIGNATURE",
				"PARCELA=BTPARCEL", "MISTNOST=BTROOMTAG", "TABMISTNOST=BTTABROOM"), File.ReadAllText(pgp));

			File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"SolveRia", "ZWCAD", Environment.UserName, "config.ini"), "lang=en\n");
			zwcad.Run("QUIT\n");

			Assert.Equal(Aliases("CADASTRE=BTCADASTRE", "DETAILS=BTDETAILS", "SANDWICHES=BTSANDWICHES"), File.ReadAllText(pgp));

			// a file whose last line has no line end keeps that line
			File.WriteAllText(pgp, Pgp.TrimEnd());
			zwcad.Run("QUIT\n");
			Assert.Equal(Aliases("CADASTRE=BTCADASTRE", "DETAILS=BTDETAILS", "SANDWICHES=BTSANDWICHES"), File.ReadAllText(pgp));
		}
	}
}
