/*
 * Writes a three-layer drawing, and in one case an XML naming some of its layers, into the
 * CadDetails module folder, then runs BTDETAILS with a typed point and checks the inserted
 * entities in the LIST output.
 */
using System.IO;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

// BTDETAILS in the stand-in ZWCAD, typed as a user does
[Collection("zwcad")]
public class DetailTests
{
	const int CadDetails = 475612;
	const string Config = "lang=cs\ncatalogue=<catalogue>\n";

	// the "downloaded" drawing: one line on each of the layers Walls, Doors, Dims
	static void SaveDrawing(string path)
	{
		// A database built without a document, so the drawing is created and saved entirely in
		// memory.
		var db = new Database(true, true);
		using (var tr = db.TransactionManager.StartTransaction())
		{
			var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
			var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
			// i shifts each line's start by 10, so the Walls line starts at 100,50, which the test
			// expects as the base point.
			int i = 0;
			foreach (string name in new[] { "Walls", "Doors", "Dims" })
			{
				var layer = new LayerTableRecord { Name = name };
				var line = new Line(new Point3d(100 + i, 50 + i, 0), new Point3d(500, 400, 0)) { LayerId = layers.Add(layer) };
				tr.AddNewlyCreatedDBObject(layer, true);
				space.AppendEntity(line);
				tr.AddNewlyCreatedDBObject(line, true);
				i += 10;
			}
			// The transaction is committed before SaveAs so that the new layers and lines are
			// written to the file.
			tr.Commit();
		}
		db.SaveAs(path, DwgVersion.Current);
	}

	[Fact]
	public void DetailOfTheListedLayersIsInsertedAtTheTypedPoint()
	{
		using (var zwcad = new ZwcadHost(Config))
		{
			string module = zwcad.Module(CadDetails);
			SaveDrawing(Path.Combine(module, "detail.dwg"));
			File.WriteAllText(Path.Combine(module, "detail.xml"),
				"<Detail><Id>7</Id><Name>Wall</Name><Layers><Layer>Walls</Layer><Layer>Doors</Layer></Layers></Detail>");

			string output = zwcad.Run("BTDETAILS\n1000,2000\nLIST\nQUIT\n");

			Assert.Contains("at X=1000 Y=2000 Z=0", output);
			// 100,50 is the start of the Walls line.
			Assert.Contains("base point X=100 Y=50 Z=0:", output);
			Assert.Contains("Layer: \"CADdetail_Walls\"", output);
			Assert.Contains("Layer: \"CADdetail_Doors\"", output);
			// Dims is not listed in the XML, so neither its layer nor its line is inserted.
			Assert.DoesNotContain("Dims", output);
			// The module's downloaded files are expected to be removed from the Files folder once
			// the command ends.
			Assert.Empty(Directory.GetFiles(Path.Combine(zwcad.Folder, "config", "SolveRia Tools", "Files")));
		}
	}

	[Fact]
	public void WithoutXmlAllEntitiesAndWithoutDrawingAMessage()
	{
		using (var zwcad = new ZwcadHost(Config))
		{
			string drawing = Path.Combine(zwcad.Module(CadDetails), "detail.dwg");
			SaveDrawing(drawing);
			string output = zwcad.Run("BTDETAILS\n0,0\nLIST\nQUIT\n");
			Assert.Contains("Layer: \"CADdetail_Dims\"", output);
			Assert.Contains("Layer: \"CADdetail_Walls\"", output);

			File.Delete(drawing);
			// After the missing-drawing message, the PLINE that follows still draws, which shows
			// that BTDETAILS gave the prompt back.
			output = zwcad.Run("BTDETAILS\nPLINE\n0,0\n10,0\n\nLIST\nQUIT\n");
			Assert.Contains("DwgNotExists", output);
			Assert.DoesNotContain("BLOCK REFERENCE", output);
			Assert.Contains("LWPOLYLINE", output);
		}
	}
}
