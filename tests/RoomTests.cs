/*
 * Draws closed polylines, tags them with BTROOMTAG and tabulates a level with BTTABROOM, then
 * scales, saves and reopens the drawing, checking that the tag attributes and table rows follow
 * the new areas.
 */
using Xunit;

// BTROOMTAG / BTTABROOM in the stand-in ZWCAD, typed as a user does
[Collection("zwcad")]
public class RoomTests
{
	/// <summary>
	/// 4000 by 3000 mm gives 12,000,000 mm².
	/// </summary>
	const string Kitchen = "PLINE\n0,0\n4000,0\n4000,3000\n0,3000\nC\n";	// handle E, 12 m²

	[Fact]
	public void RoomTagAreaFollowsItsPolylineAfterSaveAndOpen()
	{
		using (var zwcad = new ZwcadHost())
		{
			// Scaling by 2 multiplies the area by 4: 12 m² becomes 48 m², that is 48,000,000 mm².
			string output = zwcad.Run(Kitchen + "BTROOMTAG\nE\nKitchen\n1\n2000,1500\n" +
				"SAVEAS room.dwg\nOPEN room.dwg\nSCALE\nE\n0,0\n2\nLIST\nQUIT\n");

			Assert.Contains("NAZEV_MISTNOSTI = \"Kitchen\"", output);
			Assert.Contains("PLOCHA_MISTNOSTI = \"48,00 m", output);
			Assert.Contains("area 48000000", output);
		}
	}

	[Fact]
	public void RoomTableListsTheLevelAndFollowsItsRoomsAfterSaveAndOpen()
	{
		using (var zwcad = new ZwcadHost())
		{
			// The second polyline is 2000 by 2000 mm (4 m²), and the third is a triangle with legs
			// of 1000 mm (0.5 m²), tagged with an empty name and level 2.
			string output = zwcad.Run(Kitchen + "PLINE\n5000,0\n7000,0\n7000,2000\n5000,2000\nC\nPLINE\n0,5000\n1000,5000\n1000,6000\nC\n" +
				"BTROOMTAG\nE\nKitchen\n1\n2000,1500\nBTROOMTAG\nF\nBath\n\n6000,1000\nBTROOMTAG\n10\n\n2\n500,5500\n" +
				"BTTABROOM\n1\n10000,0\nSCALE\nE\n0,0\n2\nLIST\nSAVEAS room.dwg\nOPEN room.dwg\nSCALE\nF\n0,0\n3\nLIST\nQUIT\n");

			Assert.Contains("CISLO_MISTNOSTI = \"2.01\"", output);
			Assert.Contains("NAZEV_MISTNOSTI = \"Room\"", output);
			// The triangle's 0.5 m² shows in its tag.
			Assert.Contains("PLOCHA_MISTNOSTI = \"0,50 m", output);
			Assert.Contains("4 rows x 7 columns", output);
			Assert.Contains("row 2: 1.01 | Kitchen | 48.00 |", output);
			Assert.Contains("row 3: 1.02 | Bath | 4.00 |", output);
			// Level 1 holds Kitchen at 48 and Bath at 4, so the total is 52.
			Assert.Contains("row 4:  | TOTAL | 52,00 |", output);
			// after reopening, the table still follows its rooms
			Assert.Contains("row 3: 1.02 | Bath | 36.00 |", output);
			Assert.Contains("row 4:  | TOTAL | 84,00 |", output);
		}
	}

	[Fact]
	public void RoomsAreNumberedPerLevelAndFaultsEndInMessages()
	{
		using (var zwcad = new ZwcadHost())
		{
			// The first BTTABROOM runs before any room is tagged, and the open PLINE (handle 10)
			// has only two points.
			string output = zwcad.Run("BTTABROOM\n1\n" + Kitchen + "PLINE\n5000,0\n7000,0\n7000,2000\n5000,2000\nC\nPLINE\n0,9000\n100,9000\n\n" +
				"BTROOMTAG\nE\n\n11\n2000,1500\nBTROOMTAG\nF\n\n1\n6000,1000\nBTROOMTAG\n10\nBTTABROOM\n3\nBTROOMTAG\nE\n\n11\n2500,1500\n" +
				"BTROOMTAG\nF\n\nA(\n6000,1000\nBTROOMTAG\nF\n\nA(\n6500,1000\nLIST\nQUIT\n");

			Assert.Contains("RoomLabelNotFound", output);
			// Level 11 yields numbers 11.01, 11.02 for its rooms in tag order.
			Assert.Contains("CISLO_MISTNOSTI = \"11.01\"", output);
			Assert.Contains("CISLO_MISTNOSTI = \"1.01\"", output);
			Assert.Contains("ErrRoomTagCurveNotClosed", output);
			Assert.Contains("RoomLabelLevelNotFound", output);
			// a polyline tagged again takes the new tag
			Assert.Contains("CISLO_MISTNOSTI = \"11.02\"", output);
			// a level named with characters that are special in patterns
			Assert.Contains("CISLO_MISTNOSTI = \"A(.02\"", output);
		}
	}
}
