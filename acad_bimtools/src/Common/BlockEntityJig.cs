using MelroBex;
using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace acad_bimtools.Common
{
    /// <summary>
    /// Drags a block reference. pos is kept in UCS coordinates and converted to WCS on each update.
    /// </summary>
    public class BlockEntityJig : EntityJig
    {
        Matrix3d ucs;
        Point3d pos;
        /// <summary>
        /// Maps each attribute reference to its definition; every attribute of the block must be a
        /// key.
        /// </summary>
        Dictionary<ObjectId,ObjectId> atts;
        Transaction tx;

        public BlockEntityJig(Matrix3d ucs, Transaction tx, BlockReference br,
          Dictionary<ObjectId, ObjectId> atts)
          : base(br)
        {
            this.ucs = ucs;
            this.pos = br.Position;
            this.atts = atts;
            this.tx = tx;            
        }

        protected override bool Update()
        {
            BlockReference br = (BlockReference)Entity;
            // IMPORTANT: the WCS position is set on the inserted entity

            // Enable visibility - it's turned off before we enter the jig
            br.Visible = true;

            // Apply the location (as per the above comment)
            br.Position = pos.TransformBy(ucs);

            // Now do the attributes, if any
            if (br.AttributeCollection.Count > 0) {
                foreach (ObjectId id in br.AttributeCollection) {
                    DBObject obj = tx.GetObject(id, OpenMode.ForRead);

                    AttributeReference ar = obj as AttributeReference;
                    if (ar != null) {
                        // Objects were opened for read; writing needs the upgrade inside the same
                        // transaction.
                        ar.UpgradeOpen();
                        ObjectId idDef = atts[ar.ObjectId];
                        DBObject objDef = tx.GetObject(idDef, OpenMode.ForRead);
                        AttributeDefinition acAttDef = (AttributeDefinition)objDef;
                        acAttDef.UpgradeOpen();
                        // The definition takes the reference's text first, because
                        // SetAttributeFromBlock copies it from the definition; the reference keeps
                        // its value but follows the new transform.
                        acAttDef.TextString = ar.TextString;
                        ar.SetAttributeFromBlock(acAttDef, br.BlockTransform);
                        ar.AdjustAlignment(br.Database);
                    }
                }
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // We request the point, passing in our message
            JigPromptPointOptions opts =
              new JigPromptPointOptions("\n" + LocalizationManager.GetString("PromptInsertPoint", '\n') + ":");
            opts.BasePoint = Point3d.Origin;
            // Reject zero input
            opts.UserInputControls = UserInputControls.NoZeroResponseAccepted;

            PromptPointResult ppr = prompts.AcquirePoint(opts);
            if (ppr.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;

            // Take into account the change of UCS during the jig
            Point3d curPoint = ppr.Value.TransformBy(ucs.Inverse());

            // Check it against our cached value
            if (pos == curPoint)
                return SamplerStatus.NoChange;
            else {
                pos = curPoint;
                return SamplerStatus.OK;
            }
        }

        /// <summary>
        /// Error without an active document; otherwise the drag status, Cancel when the prompt is
        /// not OK.
        /// </summary>
        public PromptStatus Run()
        {
            Document doc = ZwApp.DocumentManager.MdiActiveDocument;
            if (doc == null) return PromptStatus.Error;

            return doc.Editor.Drag(this).Status;
        }
    }
}
