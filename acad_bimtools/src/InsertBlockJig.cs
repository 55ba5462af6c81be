/*
 * Lets the user drag a preview of a block to pick its insertion point. DragMe stores the block id
 * and runs the editor's drag loop. That loop calls Sampler to read the cursor point and WorldDraw
 * to draw a temporary reference of the block at that point. The last sampled point is handed back
 * through o_pnt.
 */
using MelroBex;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using System.Text;

namespace acad_bimtools
{
    public class InsertBlockJig : DrawJig
    {
		public Point3d point;
		ObjectId blockId = ObjectId.Null;

		public PromptResult DragMe(ObjectId i_blockId, out Point3d o_pnt)
		{
			blockId = i_blockId;

			Editor ed = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			PromptResult pr = ed.Drag(this);

			o_pnt = point;
			return pr;
		}
		protected override SamplerStatus Sampler(JigPrompts prompts)
		{
			JigPromptPointOptions jigOpts = new JigPromptPointOptions
			{
				UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted)
			};

			jigOpts.Message = "\n" + LocalizationManager.GetString("PromptInsertPoint") + ":";
			PromptPointResult res = prompts.AcquirePoint(jigOpts);

			Point3d currpoint = res.Value;
			// Returning NoChange when the cursor has not moved skips a redraw. The point is stored
			// before the status check, so after a cancel o_pnt still holds the last sampled point.
			if (currpoint == this.point)
				return SamplerStatus.NoChange;

			this.point = currpoint;
			if (res.Status == PromptStatus.OK)
				return SamplerStatus.OK;

			return SamplerStatus.Cancel;
		}

		protected override bool WorldDraw(WorldDraw draw)
		{
			// This reference is never added to the database; it exists only for this drawing pass
			// and is disposed right after.
			BlockReference br = new BlockReference(this.point, blockId);
			draw.Geometry.Draw(br);
			br.Dispose();
			return true;
		}
    }
}
