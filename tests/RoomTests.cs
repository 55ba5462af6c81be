using Xunit;

// BTROOMTAG / BTTABROOM in the stand-in ZWCAD, typed as a user does
[Collection("zwcad")]
public class RoomTests
{
	[Fact]
	public void RoomTagAreaFollowsItsPolylineAfterSaveAndOpen()
	{
		using (var zwcad = new ZwcadHost())
		{
			string output = zwcad.Run("PLINE\n0,0\n4000,0\n4000,3000\n0,3000\nC\nBTROOMTAG\nE\nKitchen\n1\n2000,1500\n" +
				"SAVEAS room.dwg\nOPEN room.dwg\nSCALE\nE\n0,0\n2\nLIST\nQUIT\n");

			Assert.Contains("NAZEV_MISTNOSTI = \"Kitchen\"", output);
			Assert.Contains("PLOCHA_MISTNOSTI = \"48,00 m", output);
			Assert.Contains("area 48000000", output);
		}
	}
}
