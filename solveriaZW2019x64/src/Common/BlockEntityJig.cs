using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelroBex;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace acad_bimtools.Common
{
    /// <summary>
    /// Drags a block reference. pos is held in UCS coordinates and converted to world coordinates
    /// on each Update.
    /// </summary>
    public class BlockEntityJig : EntityJig
    {
        private Matrix3d ucs;
        private Point3d pos;
        private Dictionary<ObjectId, ObjectId> atts;
        private Transaction tx;

        public BlockEntityJig(Matrix3d ucs, Transaction tx,
                            BlockReference br, Dictionary<ObjectId, ObjectId> atts) : base(br)
        {
            this.ucs = ucs;
            // Save the values for the position point and attribute collection
            pos = br.Position;
            this.atts = atts;
            this.tx = tx;
        }
        /// <summary>
        /// Moves the block, then reapplies each attribute definition so the attributes follow the
        /// new block transform.
        /// </summary>
        protected override bool Update()
        {
            // Replicate our position point transform (which we get from
            // our UCS) for the block and set it
            BlockReference br = (BlockReference)Entity;
            br.Visible = true;
            br.Position = pos.TransformBy(ucs);
            
            // Go through all the attribute references...
            if (br.AttributeCollection.Count > 0) { 
            foreach (ObjectId id in br.AttributeCollection)
            {
                AttributeReference ar = tx.GetObject(id, OpenMode.ForRead) as AttributeReference;
                if (ar != null)
                {
                        ar.UpgradeOpen();
                // For each one get the associated attribute def from the
                // attribute references dictionary
                ObjectId referenceId = atts[ar.ObjectId];
                AttributeDefinition ad =
                (AttributeDefinition)tx.GetObject(referenceId, OpenMode.ForRead);
                // Then transform the def and set it back on the attr ref
                        ad.UpgradeOpen();
                        // Copying the text into the definition first keeps the reference's text
                        // when SetAttributeFromBlock reapplies the definition. The definition's
                        // own text changes as well.
                        ad.TextString = ar.TextString;
                ar.SetAttributeFromBlock(ad, br.BlockTransform);
                        ar.AdjustAlignment(br.Database);
                    }
            }
    }
            return true;
        }
        /// <summary>
        /// The picked point is taken back into UCS space. An unchanged point returns NoChange, so
        /// Update is not called again.
        /// </summary>
        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // Ask for the insertion point
            JigPromptPointOptions opts = new JigPromptPointOptions("\n" + LocalizationManager.GetString("PromptInsertPoint") + ":");
            opts.BasePoint = Point3d.Origin;
            opts.UserInputControls = UserInputControls.NoZeroResponseAccepted;
            PromptPointResult res = prompts.AcquirePoint(opts);
            if (res.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }
            Point3d val = res.Value.TransformBy(ucs.Inverse());
            if (pos == val)
            {
                return SamplerStatus.NoChange;
            }
            pos = val;
            return SamplerStatus.OK;
        }
        /// <summary>
        /// Returns Error when there is no active document. Otherwise it returns the status of the
        /// drag.
        /// </summary>
        public PromptStatus Run()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) { return PromptStatus.Error; }
            return doc.Editor.Drag(this).Status;
        }
    }
}
