/*
 * Lets the user drag an attributed block reference to its insertion point, rebuilding each
 * attribute from its definition every time the cursor moves. Sampler reads the cursor point into
 * pos in the local coordinate frame, and Update maps pos back through ucs onto the block. Update
 * needs the caller's open transaction and a map from each attribute reference to its definition.
 * That transaction must stay open until Run returns.
 */
using MelroBex;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace acad_bimtools.Room
{
    public class RoomJig : EntityJig
    {
        Matrix3d ucs;
        Point3d pos;
        /// <summary>
        /// Every attribute of the dragged block must have a key here, or Update fails with a
        /// missing-key error.
        /// </summary>
        Dictionary<ObjectId, ObjectId> atts; //<AttObject.Id, AttDefinition.Id>
        Transaction tx;
        public RoomJig(Matrix3d ucs, Transaction tx, BlockReference br, Dictionary<ObjectId, ObjectId> atts)
            : base(br)
        {
            this.ucs = ucs;
            this.pos = br.Position;
            this.atts = atts;
            this.tx = tx;
        }

        /// <summary>
        /// Text and any field are captured before SetAttributeFromBlock, and afterwards a newly
        /// evaluated field or the saved text is put back. This keeps each attribute's value while
        /// its geometry follows the block.
        /// </summary>
        protected override bool Update()
        {
            BlockReference br = Entity as BlockReference;
            br.Position = pos.TransformBy(ucs);
            if (br.AttributeCollection.Count > 0)
            {
                foreach (ObjectId attId in br.AttributeCollection)
                {
                    AttributeReference att = tx.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                    if (att != null)
                    {
                        string textString = att.TextString;
                        Field f = null;
                        if (att.HasFields)
                        {
                            f = tx.GetObject(att.GetField(), OpenMode.ForRead) as Field;
                        }

                        att.UpgradeOpen();
                        ObjectId attDefId = atts[att.ObjectId];
                        AttributeDefinition attDef = tx.GetObject(attDefId, OpenMode.ForRead) as AttributeDefinition;
                        att.SetAttributeFromBlock(attDef, br.BlockTransform);
                        // Each attribute sits at its definition offset added to the block
                        // position.
                        att.Position = attDef.Position + br.Position.GetAsVector();
                        att.AdjustAlignment(br.Database);
                        // Check whether or not the AttributeReference has a field attached.
                        // If so, we need to create a new Field to replace the old one.

                        if (f != null)
                        {
                            // A new Field is built from the old field code and evaluated, so the
                            // value is recalculated rather than reused.
                            Field newF = new Field(f.GetFieldCode());
                            newF.Evaluate();
                            att.SetField(newF);
                        }
                        else
                        {
                            att.TextString = textString;
                        }

                    }
                }
            }
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions opts = new JigPromptPointOptions("\n" + LocalizationManager.GetString("PromptInsertPoint"));
            opts.BasePoint = Point3d.Origin;
            opts.UserInputControls = UserInputControls.NoZeroResponseAccepted;
            PromptPointResult res = prompts.AcquirePoint(opts);
            if (res.Status != PromptStatus.OK)
                return SamplerStatus.Cancel;
            // The picked point is mapped through the inverse of ucs, so pos stays in the same
            // frame that Update converts back from.
            Point3d d = res.Value.TransformBy(ucs.Inverse());
            // Returning NoChange when the cursor has not moved skips a redundant Update and
            // redraw.
            if (pos == d)
                return SamplerStatus.NoChange;
            pos = d;
            return SamplerStatus.OK;
        }

        public PromptStatus Run(ZwSoft.ZwCAD.ApplicationServices.Document doc)
        {
            if (doc == null)
                return PromptStatus.Error;
            // The drag status is returned unchanged, so the caller decides whether to keep or
            // erase the block after a cancel.
            return doc.Editor.Drag(this).Status;
        }
    }
}
