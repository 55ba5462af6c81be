/*
 * Adds attribute definitions to block definitions and interactively places a block reference in
 * the current space. CreateAttribute turns a BlockAttribute description into a middle-centred,
 * position-locked AttributeDefinition inside a block table record. JigBlockWithAttributes inserts
 * a reference to such a record within the caller's transaction and adds an attribute reference for
 * each non-constant definition. It then hands the reference, together with a map from each
 * attribute reference to its definition, to BlockEntityJig for placement.
 */
using acad_bimtools.Common;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace acad_bimtools.Utils
{
    public class BlockManager
    {
        /// <summary>
        /// Name of the database context collection that holds annotation scales.
        /// </summary>
        private const string annoScalesDict = "ACDB_ANNOTATIONSCALES";

        public void CreateAttribute(BlockTableRecord blokDef, Point3d alignmentPoint, BlockAttribute blockAttr, ObjectId layerId, ObjectId textStyleId)
        {
            using (AttributeDefinition atdef = new AttributeDefinition())
            {
                atdef.Justify = AttachmentPoint.MiddleCenter;
                atdef.LockPositionInBlock = true;
                atdef.Verifiable = false;
                atdef.Preset = true;
                atdef.Invisible = blockAttr.IsHidden;
                // IsHidden sets the attribute's own invisible flag, while AbsolutelyHidden turns
                // off the entity's visibility altogether.
                atdef.Visible = !blockAttr.AbsolutelyHidden;
                if (layerId != ObjectId.Null)
                {
                    atdef.LayerId = layerId;
                }
                if (textStyleId != ObjectId.Null)
                {
                    atdef.TextStyleId = textStyleId;
                }
                // Both points are set because, with MiddleCenter justification, the text is placed
                // by AlignmentPoint rather than Position.
                atdef.AlignmentPoint = alignmentPoint;
                atdef.Position = alignmentPoint;
                atdef.Prompt = blockAttr.Prompt;
                atdef.Tag = blockAttr.Tag;
                atdef.TextString = blockAttr.Text;
                atdef.Height = blockAttr.TextHeight;
                // A width factor of 0 is treated as unset and replaced with 1.
                atdef.WidthFactor = blockAttr.WidthFactor == 0 ? 1 : blockAttr.WidthFactor;
                blokDef.AppendEntity(atdef);

            }
        }

        /// <summary>
        /// Returns false when btr is null or the jig does not end with OK. The reference has
        /// already been added to tx by then, so whether it persists depends on whether the caller
        /// commits.
        /// </summary>
        public bool JigBlockWithAttributes(BlockTableRecord btr, Transaction tx, Document doc, ObjectId textStyleId)
        {
            if (btr != null)
            {
                using (BlockTableRecord currSpace = tx.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord)
                {
                    BlockReference br = new BlockReference(new Point3d(), btr.ObjectId);
                    // The reference starts at the origin and is then transformed by the current
                    // UCS, so it begins at the UCS origin with the UCS orientation.
                    br.TransformBy(doc.Editor.CurrentUserCoordinateSystem);

                    currSpace.AppendEntity(br);
                    tx.AddNewlyCreatedDBObject(br, true);

                    Dictionary<ObjectId, ObjectId> dictAttribute;

                    // Non-annotative blocks get the current annotation scale context. Annotative
                    // ones are reset to unit scale and made invisible before the jig runs.
                    if (btr.Annotative == AnnotativeStates.False)
                    {
                        // retrieving current context of the scales dictionary
                        ObjectContextCollection contextColl = doc.Database.ObjectContextManager.GetContextCollection(annoScalesDict);
                        // adding current context to block reference
                        br.AddContext(contextColl.CurrentContext);
                    }
                    else
                    {
                        br.ScaleFactors = new Scale3d(1);
                        br.Visible = false;
                    }


                    dictAttribute = new Dictionary<ObjectId, ObjectId>();

                    if (btr.HasAttributeDefinitions)
                    {

                        foreach (ObjectId id in btr)
                        {
                            AttributeDefinition attDef = tx.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                            // Constant definitions get no attribute reference, because their value
                            // comes from the block definition itself.
                            if (attDef != null && attDef.Constant == false)
                            {
                                AttributeReference attRef = new AttributeReference();
                                // Applying the reference's BlockTransform places each attribute
                                // where its definition sits relative to the inserted block.
                                attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
                                attRef.TextString = attDef.TextString;

                                if (textStyleId != ObjectId.Null)
                                {
                                    attRef.TextStyleId = textStyleId;
                                }

                                ObjectId refId = br.AttributeCollection.AppendAttribute(attRef);
                                tx.AddNewlyCreatedDBObject(attRef, true);

                                // Maps each new attribute reference to its source definition, so
                                // BlockEntityJig can relate them while the block is dragged.
                                dictAttribute.Add(refId, attDef.ObjectId);
                            }
                        }
                    }

                    BlockEntityJig jig = new BlockEntityJig(doc.Editor.CurrentUserCoordinateSystem, tx, br, dictAttribute);
                    var result = jig.Run();
                    if (result != PromptStatus.OK)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Describes one attribute for CreateAttribute. That method does not read Field.
    /// </summary>
    public class BlockAttribute
    {
        public string Prompt { get; set; }
        public string Tag { get; set; }
        public string Text { get; set; }
        public Field Field { get; set; }
        public bool IsHidden { get; set; }
        public bool AbsolutelyHidden { get; set; }
        public double TextHeight { get; set; }
        public double WidthFactor { get; set; }
    }
}
