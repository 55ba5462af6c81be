using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using acad_bimtools.Sandwich.Objects;
using Xunit;
using SandwichData = acad_bimtools.Sandwich.Objects.Sandwich;

// BTSANDWICHES in the stand-in ZWCAD: the downloaded sandwich XML (+ its .pat files) becomes a block
[Collection("zwcad")]
public class SandwichTests
{
	public const string Config = "lang=cs\ncatalogue=<catalogue>\n";

	// the Sandwiches module's files (7163747): three materials, the first without hatch
	internal static void Download(ZwcadHost zwcad, int sandwichType, string uValue)
	{
		string folder = zwcad.Module(7163747);
		// The widths 15 + 250 + 35 add up to TotalWidth 300.
		var sandwich = new SandwichData
		{
			Name = "Wall W1", UValue = uValue, SandwichType = sandwichType, TotalWidth = 300, Scale = 50,
			Materials = new List<Material>
			{
				new Material { Name = "Plaster", Width = 15, Order = 1 },
				new Material { Name = "Brick", Hatch = "BT_BRICK", Width = 250, Order = 2 },
				new Material { Name = "Insulation", Hatch = "BT_INSUL", Width = 35, Order = 3 }
			}
		};
		using (var writer = File.CreateText(Path.Combine(folder, "wall.xml")))
			new XmlSerializer(typeof(SandwichData)).Serialize(writer, sandwich);
		File.WriteAllText(Path.Combine(folder, "BT_BRICK.pat"), "*BT_BRICK, brick\n45, 0,0, 0,2\n");
		File.WriteAllText(Path.Combine(folder, "BT_INSUL.pat"), "*BT_INSUL, insulation\n0, 0,0, 0,1\n");
	}

	[Fact]
	public void SandwichBecomesABlockPlacedAtThePointWithItsTags()
	{
		using (var zwcad = new ZwcadHost(Config))
		{
			// Type 1 is drawn vertically, with the base line running up from 0,0 to 0,2000.
			Download(zwcad, 1, "0.25");

			// The same sandwich is placed twice. Block names must be unique, so the second block
			// is expected under the name with 2 appended.
			string output = zwcad.Run("BTSANDWICHES\n100,100\nBTSANDWICHES\n5000,0\nLIST\nQUIT\n");

			Assert.Contains("block \"Wall W1\"  at X=100 Y=100 Z=0", output);
			Assert.Contains("block \"Wall W1 2\"  at X=5000 Y=0 Z=0", output);
			Assert.Contains("OZNACENI_SKLADBY = \"S1\"", output);
			Assert.Contains("SOUCINITEL_U = \"U = 0.25 W.m", output);
			Assert.Contains("CELKOVA_TLOUSTKA = \"STR_THICKNESS 300 mm\"", output);
			// vertical: base line up, the hatch of the second layer beside the first one, the plaster without hatch
			Assert.Contains("LINE  Layer: \"BT_SandwichLayerLayer\"  Handle = 13\n      from X=0 Y=0 Z=0  to X=0 Y=2000 Z=0", output);
			Assert.Contains("pattern BT_BRICK (CustomDefined)  scale 50  associative  1 loop(s)  area 1000000\n      loop 1: X=30 Y=0", output);
			Assert.Equal(4, output.Split(new[] { "HATCH  Layer: \"BT_HatchLayer\"" }, 0).Length - 1);
			Assert.Contains("MTEXT  Layer: \"BT_SandwichTagLayer\"  Handle = 25\n      contents \"Plaster\"", output);
			// the widths end where the longest name's room ends: 10 letters of 1.8 at scale 50 after the names' start
			Assert.Contains("contents \"15 mm\"\n      location X=1950 Y=800", output);
			Assert.Contains("Text style \"BT_50\":  font \"Tahoma\"  height 100  width factor 1", output);
			// the patterns went into the hatch folder, the downloaded XML is gone
			Assert.True(File.Exists(Path.Combine(zwcad.Folder, "config", "ZWSoft", "ZWCAD", "2023", "en-US", "Support", "BT_BRICK.pat")));
			Assert.False(File.Exists(Path.Combine(zwcad.Folder, "config", "SolveRia Tools", "Files", "wall.xml")));
		}
	}

	[Fact]
	public void HorizontalSandwichEscapeAndMissingXml()
	{
		using (var zwcad = new ZwcadHost(Config))
		{
			// Type 0 lays the base line horizontally, and a null U value leaves the SOUCINITEL_U
			// tag out, as the assertions below expect.
			Download(zwcad, 0, null);

			// ESC at the point keeps nothing of that block; the next one takes the name
			string output = zwcad.Run("BTSANDWICHES\nESC\nBTSANDWICHES\n0,0\nLIST\nQUIT\n");

			Assert.Contains("block \"Wall W1\"  at X=0 Y=0 Z=0", output);
			Assert.DoesNotContain("Wall W1 2", output);
			Assert.Contains("from X=0 Y=0 Z=0  to X=2000 Y=0 Z=0", output);
			Assert.DoesNotContain("SOUCINITEL_U", output);

			File.Delete(Path.Combine(zwcad.Module(7163747), "wall.xml"));
			output = zwcad.Run("BTSANDWICHES\nLIST\nQUIT\n");

			// Without the XML the command reports the fault and adds nothing: LIST goes straight
			// from the model space header to the text style.
			Assert.Contains("ErrDuringGen:\n\nErrSandwichDataNotFound", output);
			Assert.Contains("Command: LIST\nModel space:\nText style", output);
		}
	}
}
