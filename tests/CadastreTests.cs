using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Svg = acad_bimtools.Cadastre.Objects.Svg;
using SvgPath = acad_bimtools.Cadastre.Objects.Path;
using Use = acad_bimtools.Cadastre.Objects.Use;
using Xunit;

// BTCADASTRE / BTPARCEL in the stand-in ZWCAD, typed as a user does
[Collection("zwcad")]
public class CadastreTests
{
	static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "data", "cadastre");

	[Fact]
	public void CadastreIsDrawnAndItsParcelTextOpensTheParcelPage()
	{
		using (var zwcad = new ZwcadHost("lang=cs\ncatalogue=<catalogue>\n"))
		{
			string module = zwcad.Module(8129215);
			foreach (string file in Directory.GetFiles(Data))
				File.Copy(file, Path.Combine(module, Path.GetFileName(file)));
			File.Copy(Path.Combine(Data, "points.svg"), Path.Combine(module, "points_copy.svg"));	// two maps of one size
			// the system's URL opener, logging what it opens
			string bin = Directory.CreateDirectory(Path.Combine(zwcad.Folder, "bin")).FullName;
			string opened = Path.Combine(zwcad.Folder, "opened.log");
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
			Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();

			// 19: the parcel text, 18: a line
			string output = zwcad.Run("BTCADASTRE\nLIST\nBTPARCEL\n19\nBTPARCEL\n18\nQUIT\n", bin);

			// parcels.svg: origin 100,200 and parcels.transform 1000,2000.5
			Assert.Contains("IMAGE  Layer: \"0\"  Handle = 11\n      image \".\\ortho.png\"  origin X=1000 Y=2000.5 Z=0  width 4  height 2", output);
			Assert.Contains("LWPOLYLINE  Layer: \"BT_hranice_parcel\"  Handle = 14\n      Closed, 4 vertices\n      at point X=1000 Y=2000.5\n" +
				"      at point X=1010 Y=2000.5  bulge 1\n      at point X=1010 Y=2010.5\n      at point X=1000 Y=2000.5\n" +
				"      area 89.2699  length 39.8501\n      extension dictionary: parcel = ((1,11))", output);
			Assert.Contains("Open, 3 vertices\n      at point X=1000 Y=2020.5\n      at point X=1010 Y=2020.5\n      at point X=1010 Y=2025.5", output);
			Assert.Contains("LINE  Layer: \"BT_hranice_parcel\"  Handle = 18\n      from X=1000 Y=2000.5 Z=0  to X=1020 Y=2030.5 Z=0", output);
			Assert.Contains("text \"12/3\"", output);
			Assert.Contains("rotation 0.5236  justify MiddleCenter  style \"parcel_m\"\n      extension dictionary: parcel = ((1,123456))", output);
			Assert.Contains("block \"BT_symbol_2001\"  at X=1001 Y=2001.5 Z=0  scale 1,1,1  rotation 0\n", output);
			Assert.Contains("block \"BT_symbol_2001\"  at X=1002 Y=2002.5 Z=0  scale 1,1,1  rotation 0.7854", output);
			Assert.Contains("Block \"BT_symbol_2001\":\n  CIRCLE  Layer: \"BT_text_parcel\"", output);
			Assert.Contains("MissingSymbol:BT_symbol_2002", output);
			Assert.Contains("MissingSymbol:BT_symbol_arrow", output);
			// points.svg has no transform file
			Assert.Contains("LINE  Layer: \"BT_body\"  Handle = 22\n      from X=1 Y=2 Z=0  to X=3 Y=4 Z=0", output);
			Assert.Equal(3, output.Split(new[] { "to X=3 Y=4 Z=0" }, StringSplitOptions.None).Length);
			// its second subpath moves relative to the first one's end; its symbol's two subpaths are not joined into a third polyline
			Assert.Contains("at point X=13 Y=12\n      at point X=14 Y=12", output);
			Assert.Contains("Block \"BT_symbol_2003\":\n  LWPOLYLINE", output);
			Assert.DoesNotContain("Open, 4 vertices", output);
			// its image is scaled by 2 and 3
			Assert.Contains("image \".\\ortho.png\"  origin X=0 Y=0 Z=0  width 8  height 6", output);
			Assert.Empty(Directory.GetFiles(Path.Combine(zwcad.Folder, "config", "SolveRia Tools", "Files"), "*.svg"));

			for (int i = 0; i < 50 && !File.Exists(opened); i++)
				Thread.Sleep(100);
			Thread.Sleep(200);
			Assert.Equal(new[] { "http://nahlizenidokn.cuzk.cz/ZobrazObjekt.aspx?&typ=parcela&id=123456" }, File.ReadAllLines(opened));
		}
	}

	[Fact]
	public void PathsAreParsedWithTheirRelativeFormsArcsAndClosings()
	{
		var path = new SvgPath { Coords = "M 100 200 L 110 200 A 5 5 0 0 1 110 210 Z" };
		var segments = path.GetSegments().ToList();
		Assert.True(path.Closed);
		Assert.Equal(new[] { "100,200", "110,200", "110,210", "100,200" }, segments.Select(s => s.Coords.X + "," + s.Coords.Y));
		Assert.True(segments[2].IsArc);
		Assert.Equal(1, segments[2].ArcParams.Bulge, 6);	// a half circle, counterclockwise

		path = new SvgPath { Coords = "m 10 20 l 5 0 0 5 a 5 5 0 0 0 -10 0" };
		segments = path.GetSegments().ToList();
		Assert.False(path.Closed);
		Assert.Equal(new[] { "10,20", "15,20", "15,25", "5,25" }, segments.Select(s => s.Coords.X + "," + s.Coords.Y));
		Assert.Equal(-1, segments[3].ArcParams.Bulge, 6);

		// the large arc of a 5 radius over a chord of 5 (300°), and a radius too small for its chord taken as a half circle
		segments = new SvgPath { Coords = "M 0 0 A 5 5 0 1 1 5 0 A 1 1 0 0 0 15 0" }.GetSegments().ToList();
		Assert.Equal(Math.Tan(5 * Math.PI / 12), segments[1].ArcParams.Bulge, 6);
		Assert.Equal(-1, segments[2].ArcParams.Bulge, 6);

		// numbers in exponent form, separated by a sign only, packed arc flags; each Z returns to its own subpath's start
		segments = new SvgPath { Coords = "M1e1-5L2-3Z m1 1a5 5 0 0110 0Z" }.GetSegments().ToList();
		Assert.Equal(new[] { "10,-5", "2,-3", "10,-5", "11,-4", "21,-4", "11,-4" }, segments.Select(s => s.Coords.X + "," + s.Coords.Y));
		Assert.Equal(1, segments[4].ArcParams.Bulge, 6);

		var subPaths = new SvgPath { Id = "7", Coords = "M 0 0 L 1 1 M 5 5 L 6 6 Z" }.GetSubPaths().ToList();
		Assert.Equal(new[] { "M 0 0 L 1 1", "M 5 5 L 6 6 Z" }, subPaths.Select(p => p.Coords));
		Assert.All(subPaths, p => Assert.Equal("7", p.Id));
	}

	[Fact]
	public void TransformsAndOriginAreParsed()
	{
		var use = new Use { X = 1, Y = 2, Transform = "translate(10, -5) rotate(-90) scale(2 3)" };
		Assert.Equal(-Math.PI / 2, use.GetRotation(), 6);
		Assert.Equal(11, use.GetPosition().X);
		Assert.Equal(-3, use.GetPosition().Y);
		Assert.Equal(2, use.GetScale().X);
		Assert.Equal(3, use.GetScale().Y);
		var none = new Use();
		Assert.Equal(0, none.GetRotation());
		Assert.Null(none.GetTranslation());
		Assert.Null(none.GetScale());

		var origin = new Svg { Origin = "-742000.5 1043000" }.GetOrigin();
		Assert.Equal(-742000.5, origin.X);
		Assert.Equal(1043000, origin.Y);
		Assert.Equal(0, new Svg().GetOrigin().X);
		Assert.Equal(0, new Svg { Origin = "1 2 3" }.GetOrigin().Y);
	}
}
