/*
 * Builds a new block definition in the active drawing from a sandwich description read from XML,
 * then inserts one reference to it. Generate derives every size from Scale and creates three
 * layers and a text style. In one transaction it draws an axis, hatched layer strips with
 * dividers, a leader with a mark circle, attribute definitions and a name and thickness table. The
 * reference receives attribute references for non-constant definitions and is passed to
 * BlockEntityJig, and the transaction commits only when the jig returns OK. SandwichType 1 lays
 * the layers side by side along X; other values stack them along Y.
 */
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;
using MelroBex;
using TalriTor.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace acad_bimtools.Sandwich
{
    /// <summary>
    /// Reads its input from the fileArgs handed to the base constructor.
    /// </summary>
    public class SandwichGenerator : BaseGenerator
    {
        /// <summary>
        /// Multiplied by name length and Scale to estimate the width of the name column, e.g. 10
        /// characters at Scale 50 give 900 units.
        /// </summary>
        private const double TEXT_WIDTH = 1.8; // Width of one character in text

        /// <summary>
        /// Initializes a new instance of the class
        /// </summary>
        /// <param name="fileArgs">Arguments of the extracted file</param>
        public SandwichGenerator(ExtractedFileArg fileArgs) : base(fileArgs)
        {

        }

        /// <summary>
        /// Does all drawing work on the active document inside a single transaction. It throws
        /// before touching the drawing when no sandwich can be read, and leaves nothing behind if
        /// the placement prompt does not end with OK.
        /// </summary>
        public override void Generate(Document targetDoc, ProgressForm pf = null, Point2D transformPoint = new Point2D())
        {
            Properties.Settings settings = Properties.Settings.Default;

            Objects.Sandwich sandwich = null;


            // XmlFile may be null or point to a missing file; in both cases sandwich stays null
            // and the next check throws.
            if (fileArgs.XmlFile != null && System.IO.File.Exists(fileArgs.XmlFile))
            {
                sandwich = XmlParser.DeserializeElement<Objects.Sandwich>(fileArgs.XmlFile);
            }
            if (sandwich == null) // no XML file, or no sandwich in it
            {
                // The localized message starts with a newline.
                throw new Exception("\n" + LocalizationManager.GetString("ErrSandwichDataNotFound", '\n'));
            }
            // All sizes scale linearly with sandwich.Scale: at Scale 50 the text is 100, the mark
            // text 150, the circle radius and row step 200, the table gap 300 and the strip length
            // 2000.
            double textHeight = sandwich.Scale * 2;
            double markHeight = sandwich.Scale * 3;
            double radius = sandwich.Scale * 4;
            double cellSize = sandwich.Scale * 6;
            double dimension = sandwich.Scale * 40;
            // Converts material widths, which the table prints in mm, to drawing units: at Scale
            // 25 one mm is one unit, at Scale 50 it is two.
            double unitScale = sandwich.Scale / 25;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Editor ed = doc.Editor;

            // Create layers
            LayerManager lm = new LayerManager();
            // Each layer name is a localized string prefixed with BT_; geometry, tags and hatches
            // get different colors and lineweights.
            ObjectId solidLayerId = lm.CreateLayer(doc, "BT_" + LocalizationManager.GetString("SandwichLayerLayer", '\n'), ZwSoft.ZwCAD.Colors.Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByLayer, 1), LineWeight.LineWeight025);
            ObjectId textLayerId = lm.CreateLayer(doc, "BT_" + LocalizationManager.GetString("SandwichTagLayer", '\n'), ZwSoft.ZwCAD.Colors.Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByLayer, 84), LineWeight.LineWeight018);
            ObjectId hatchLayerId = lm.CreateLayer(doc, "BT_" + LocalizationManager.GetString("HatchLayer", '\n'), ZwSoft.ZwCAD.Colors.Color.FromColorIndex(ZwSoft.ZwCAD.Colors.ColorMethod.ByLayer, 251), LineWeight.LineWeight018);

            // Create text style based on currently set scale
            StyleManager sm = new StyleManager();
            // The style name carries the scale, e.g. BT_50, so each scale gets its own style with
            // textHeight; font and width factor come from user settings.
            ObjectId ts = sm.CreateTextStyle(doc, $"BT_{sandwich.Scale}", textHeight, settings.Font, false, false, settings.WidthFactor);

            // Start a transaction
            using (Transaction acTrans = database.TransactionManager.StartTransaction())
            {
                // Open the block table for read
                using (BlockTable acBlkTbl = acTrans.GetObject(database.BlockTableId,
                    OpenMode.ForRead) as BlockTable)
                {
                    // Create unique block name from sandwich name
                    string blockName = sandwich.Name;
                    // Appends a counter starting at 2 until the name is free: if Wall and Wall 2
                    // exist, the block becomes Wall 3.
                    int i = 2;
                    while(acBlkTbl.Has(blockName))
                    {
                        blockName = $"{sandwich.Name} {i}";
                        i++;
                    }
                    // Create a new block table record to hold the nested block
                    using (BlockTableRecord newBlockRecord = new BlockTableRecord())
                    {
                        newBlockRecord.Name = blockName;

                        // Add the block table record to the block table
                        acBlkTbl.UpgradeOpen();
                        // Registered with the transaction so the record is committed with
                        // everything else, or discarded along with it when the method returns
                        // early.
                        ObjectId newBlockDefId = acBlkTbl.Add(newBlockRecord);
                        acTrans.AddNewlyCreatedDBObject(newBlockRecord, true);

                        // Create axis
                        Line axis = null; 
                        // Type 1 draws a vertical axis of length dimension at x = 0, other types a
                        // horizontal one at y = 0; this line is the first outer edge of the
                        // layers.
                        if(sandwich.SandwichType == 1) axis = new Line(new Point3d(0, 0, 0), new Point3d(0, dimension, 0));
                        else axis = new Line(new Point3d(0, 0, 0), new Point3d(dimension, 0, 0));
                        axis.LayerId = solidLayerId;
                        newBlockRecord.AppendEntity(axis);
                        acTrans.AddNewlyCreatedDBObject(axis, true);

                        // pos accumulates the scaled thickness already drawn, so it is the start
                        // edge of the current strip across the build-up.
                        double pos = 0;
                        Vector3d normal = new Vector3d(0, 0, 1);

                        // Layers are sorted by Order; for any type except 1 the list is reversed,
                        // so the highest Order lies at pos 0. Materials must be non-null and
                        // non-empty, since materials[0] is read after the loop.
                        List<Objects.Material> materials = sandwich.Materials.OrderBy(x => x.Order).ToList();
                        if (sandwich.SandwichType != 1) materials.Reverse();

                        foreach (Objects.Material mat in materials)
                        {
                            // Scaled strip thickness, e.g. 150 mm at unitScale 2 gives 300 units.
                            double width = mat.Width * unitScale;
                            // Create polyline
                            if (!string.IsNullOrEmpty(mat.Hatch))
                            {
                                // Only layers with a hatch pattern get this temporary closed
                                // rectangle, spanning pos to pos + width across the build-up and
                                // the full strip length along it; unhatched layers get just the
                                // divider below.
                                Polyline pl = new Polyline(4);
                                pl.LayerId = solidLayerId;
                                if (sandwich.SandwichType == 1)
                                {
                                    pl.AddVertexAt(0, new Point2d(pos, 0), 0, 0, 0);
                                    pl.AddVertexAt(1, new Point2d(pos + width, 0), 0, 0, 0);
                                    pl.AddVertexAt(2, new Point2d(pos + width, dimension), 0, 0, 0);
                                    pl.AddVertexAt(3, new Point2d(pos, dimension), 0, 0, 0);
                                }
                                else
                                {
                                    // The same rectangle turned: from pos to pos + width along Y
                                    // and over dimension along X.
                                    pl.AddVertexAt(0, new Point2d(0, pos), 0, 0, 0);
                                    pl.AddVertexAt(1, new Point2d(0, pos + width), 0, 0, 0);
                                    pl.AddVertexAt(2, new Point2d(dimension, pos + width), 0, 0, 0);
                                    pl.AddVertexAt(3, new Point2d(dimension, pos), 0, 0, 0);
                                }
                                pl.Closed = true;
                                ObjectId plId = newBlockRecord.AppendEntity(pl);
                                acTrans.AddNewlyCreatedDBObject(pl, true);

                                // Create boundaries
                                ObjectIdCollection bound = new ObjectIdCollection();
                                bound.Add(plId);

                                // Create hatch
                                using (Hatch hatch = new Hatch())
                                {
                                    hatch.LayerId = hatchLayerId;
                                    hatch.Normal = normal;
                                    hatch.Elevation = 0;
                                    // The pattern scale follows the drawing scale, and the
                                    // material's pattern name is set as a custom-defined pattern.
                                    hatch.PatternScale = sandwich.Scale;
                                    hatch.SetHatchPattern(HatchPatternType.CustomDefined, mat.Hatch);
                                    newBlockRecord.AppendEntity(hatch);
                                    acTrans.AddNewlyCreatedDBObject(hatch, true);

                                    // The hatch is appended and registered before Associative and
                                    // AppendLoop are set, because an associative boundary loop
                                    // needs a database-resident hatch; EvaluateHatch then computes
                                    // the fill.
                                    hatch.Associative = true;
                                    hatch.AppendLoop(HatchLoopTypes.Default, bound);
                                    hatch.EvaluateHatch(true);
                                }
                                // The rectangle served only as the hatch loop, so it is erased and
                                // only the hatch remains for this layer.
                                pl.Erase(true);
                            }

                            // Create material divider
                            Line div = null;
                            // Every layer, hatched or not, ends with a divider at pos + width, so
                            // together with the axis every edge of the build-up is drawn.
                            if (sandwich.SandwichType == 1) div = new Line(new Point3d(pos + width, 0, 0), new Point3d(pos + width, dimension, 0));
                            else div = new Line(new Point3d(0, pos + width, 0), new Point3d(dimension, pos + width, 0));
                            div.LayerId = solidLayerId;
                            // Advanced only after the divider coordinates have been taken from the
                            // old pos.
                            pos += width;
                            // Append the new object to the block
                            newBlockRecord.AppendEntity(div);
                            acTrans.AddNewlyCreatedDBObject(div, true);
                        }

                        // After the loop, pos is the total scaled thickness, e.g. layers of 300,
                        // 100 and 50 units give 450.
                        double height = pos;
                        double tableX = 0;
                        double tableY = 0;
                        // Half of this is the middle of the first listed layer, which sits at pos
                        // 0 in both orientations, so the leader starts inside that layer.
                        double tagStart = materials[0].Width * unitScale;
                        if(sandwich.SandwichType == 1)
                        {
                            // Type 1 puts the table cellSize to the right of the layers. With n
                            // materials the rows run from 2 * radius to (n + 1) * radius, and the
                            // leader ends one radius above them at (n + 2) * radius.
                            tableX = 0 + height + cellSize;
                            tableY = 2 * radius + radius * materials.Count;
                            // The three-vertex leader runs right along y = radius from the middle
                            // of the first layer to tableX, then up to tableY.
                            Polyline tag_stick = new Polyline(3);
                            tag_stick.AddVertexAt(0, new Point2d(0 + tagStart / 2, radius), 0, 0, 0);
                            tag_stick.AddVertexAt(1, new Point2d(tableX, radius), 0, 0, 0);
                            tag_stick.AddVertexAt(2, new Point2d(tableX, tableY), 0, 0, 0);
                            tag_stick.LayerId = textLayerId;
                            newBlockRecord.AppendEntity(tag_stick);
                            acTrans.AddNewlyCreatedDBObject(tag_stick, true);
                        }
                        else
                        {
                            // Other types put the table above the stack at x = radius. Rows run
                            // from height + radius to height + n * radius, and the leader ends one
                            // radius above them at height + (n + 1) * radius.
                            tableX = radius;
                            tableY = 0 + height + radius + radius * materials.Count;
                            // A straight vertical leader from inside the bottom layer up to
                            // tableY.
                            Polyline tag_stick = new Polyline(2);
                            tag_stick.AddVertexAt(0, new Point2d(radius, 0 + tagStart / 2), 0, 0, 0);
                            tag_stick.AddVertexAt(1, new Point2d(radius, tableY), 0, 0, 0);
                            tag_stick.LayerId = textLayerId;
                            newBlockRecord.AppendEntity(tag_stick);
                            acTrans.AddNewlyCreatedDBObject(tag_stick, true);
                        }

                        // Create mark circle

                        Circle tag_circle = new Circle(new Point3d(tableX, tableY + radius, 0), normal, radius);
                        // The circle is centred one radius above the leader end, so its lower edge
                        // touches the leader.
                        tag_circle.LayerId = textLayerId;
                        newBlockRecord.AppendEntity(tag_circle);
                        acTrans.AddNewlyCreatedDBObject(tag_circle, true);

                        // Create attribute definition a Tag and and Prompt are mandatory
                        using (AttributeDefinition acAttDef = new AttributeDefinition())
                        {
                            // The mark attribute is centred in the circle, uses the larger
                            // markHeight and defaults to S1; it is the only one of the three
                            // attribute definitions marked Verifiable.
                            acAttDef.Justify = AttachmentPoint.MiddleCenter;
                            acAttDef.LockPositionInBlock = true;
                            acAttDef.Verifiable = true;
                            acAttDef.Preset = true;
                            acAttDef.TextStyleId = ts;
                            acAttDef.LayerId = textLayerId;
                            acAttDef.AlignmentPoint = new Point3d(tableX, tableY + radius, 0);
                            acAttDef.Position = new Point3d(tableX, tableY + radius, 0);
                            acAttDef.Prompt = LocalizationManager.GetString("PromptSandwichTag", '\n') + ": ";
                            acAttDef.Tag = "OZNACENI_SKLADBY";
                            acAttDef.TextString = "S1";
                            acAttDef.Height = markHeight;
                            acAttDef.WidthFactor = settings.WidthFactor;

                            // Add the attribute definition to the block definition
                            newBlockRecord.AppendEntity(acAttDef);
                        }

                        // Create U value attribute definition a Tag and and Prompt are mandatory
                        if (!string.IsNullOrEmpty(sandwich.UValue))
                        {
                            // Added only when UValue is non-empty. It sits below the drawing at y
                            // = -4 * textHeight, at x = height for type 1 or at the middle of the
                            // strip length otherwise.
                            using (AttributeDefinition acAttDef = new AttributeDefinition())
                            {
                                acAttDef.Justify = AttachmentPoint.MiddleCenter;
                                acAttDef.LockPositionInBlock = true;
                                acAttDef.Verifiable = false;
                                acAttDef.Preset = true;
                                acAttDef.TextStyleId = ts;
                                acAttDef.LayerId = textLayerId;
                                Point3d position = new Point3d();
                                if (sandwich.SandwichType == 1) position = new Point3d(height, -textHeight * 4, 0);
                                else position = new Point3d(dimension / 2, -textHeight * 4, 0);
                                acAttDef.AlignmentPoint = position;
                                acAttDef.Position = position;
                                acAttDef.Prompt = LocalizationManager.GetString("UValue", '\n') + ": ";
                                acAttDef.Tag = "SOUCINITEL_U";
                                // The U value is inserted as the string read from XML, without
                                // numeric parsing.
                                acAttDef.TextString = $"U = {sandwich.UValue} W.m²/K";
                                acAttDef.Height = textHeight;
                                acAttDef.WidthFactor = settings.WidthFactor;

                                // Add the attribute definition to the block definition
                                newBlockRecord.AppendEntity(acAttDef);
                            }
                        }

                        // Create total height attribute definition - Tag and and Prompt are mandatory
                        using (AttributeDefinition acAttDef = new AttributeDefinition())
                        {
                            // Always added, one text row above the U value position at y = -2 *
                            // textHeight, with the same x rule.
                            acAttDef.Justify = AttachmentPoint.MiddleCenter;
                            acAttDef.LockPositionInBlock = true;
                            acAttDef.Verifiable = false;
                            acAttDef.Preset = true;
                            acAttDef.TextStyleId = ts;
                            acAttDef.LayerId = textLayerId;
                            Point3d position = new Point3d();
                            if (sandwich.SandwichType == 1) position = new Point3d(height, -textHeight * 2, 0);
                            else position = new Point3d(dimension / 2, -textHeight * 2, 0);
                            acAttDef.AlignmentPoint = position;
                            acAttDef.Position = position;
                            acAttDef.Prompt = LocalizationManager.GetString("total_thickness", '\n') + ": ";
                            acAttDef.Tag = "CELKOVA_TLOUSTKA";
                            // Prints TotalWidth as stored in the XML, not the summed layer widths
                            // held in height.
                            acAttDef.TextString = string.Format(LocalizationManager.GetString("STR_THICKNESS", '\n') + " {0} mm", sandwich.TotalWidth);
                            acAttDef.Height = textHeight;
                            acAttDef.WidthFactor = settings.WidthFactor;

                            // Add the attribute definition to the block definition
                            newBlockRecord.AppendEntity(acAttDef);
                        }

                        // Create table
                        if (sandwich.SandwichType == 1) { pos = 2 * radius; materials.Reverse(); }
                        else
                        {
                            // For type 1 the list is reversed first, so the lowest Order ends on
                            // the top row; the other type reuses its already reversed list, which
                            // also puts the lowest Order on top, starting one radius above the
                            // stack.
                            pos = height + radius;
                        }
                        // initial_offset keeps the first row position so the value loop below can
                        // walk the same rows again.
                        double initial_offset = pos;
                        double max_width = 0;
                        for (int i2 = 0; i2 < materials.Count; i2++)
                        {
                            // Each row gets a short tick of length textHeight at the row height,
                            // then the name, left-aligned half a text height past the tick.
                            using (Line arrow = new Line(new Point3d(tableX, pos, 0), new Point3d(tableX + textHeight, pos, 0)))
                            {
                                arrow.LayerId = textLayerId;
                                newBlockRecord.AppendEntity(arrow);
                                acTrans.AddNewlyCreatedDBObject(arrow, true);
                            }
                            using (MText text = new MText())
                            {
                                text.Contents = materials[i2].Name;
                                text.Attachment = AttachmentPoint.MiddleLeft;
                                text.Location = new Point3d(tableX + textHeight + textHeight / 2, pos, 0);
                                text.TextStyleId = ts;
                                text.TextHeight = textHeight;
                                text.LayerId = textLayerId;
                                newBlockRecord.AppendEntity(text);
                                acTrans.AddNewlyCreatedDBObject(text, true);
                            }
                            pos += radius;
                            // Tracks the widest estimated name so the value column can be
                            // right-aligned beyond every name.
                            double max = materials[i2].Name.Length * TEXT_WIDTH * sandwich.Scale;
                            if (max_width < max) max_width = max;
                        }
                        // Create values
                        for (int i2 = 0; i2 < materials.Count; i2++)
                        {
                            // Zero-width materials get no value text, but initial_offset still
                            // advances, so later values stay on their own rows.
                            if(materials[i2].Width != 0)
                            {
                                using (MText values = new MText())
                                {
                                    values.Contents = $"{materials[i2].Width} mm";
                                    values.Attachment = AttachmentPoint.MiddleRight;
                                    // The right edge of the values is the name start plus
                                    // max_width, e.g. tableX 2600, textHeight 100 and max_width
                                    // 900 give x = 3650.
                                    values.Location = new Point3d(max_width + tableX + textHeight + textHeight / 2, initial_offset, 0);
                                    values.TextStyleId = ts;
                                    values.TextHeight = textHeight;
                                    values.LayerId = textLayerId;
                                    newBlockRecord.AppendEntity(values);
                                    acTrans.AddNewlyCreatedDBObject(values, true);
                                }
                            }
                            initial_offset += radius;
                        }

                        // Insert the block into the current space
                        if (newBlockRecord != null )
                        {
                            // The reference goes into whichever space is current, opened for
                            // write, placed at the origin and moved by the current UCS.
                            using (BlockTableRecord currentSpace =
                                acTrans.GetObject(database.CurrentSpaceId,OpenMode.ForWrite) as BlockTableRecord)
                            {
                                // Create a block reference with zero location
                                BlockReference blockRef = new BlockReference(new Point3d(), newBlockRecord.ObjectId);

                                // Change block geometry by transfom
                                blockRef.TransformBy(ed.CurrentUserCoordinateSystem);

                                // Add to current space
                                currentSpace.AppendEntity(blockRef);
                                acTrans.AddNewlyCreatedDBObject(blockRef, true);
                                // Check if annotativity is not applicable to the block
                                if (newBlockRecord.Annotative == AnnotativeStates.NotApplicable)
                                {
                                    // Add the current annotation scale context
                                    ObjectContextManager ocm = database.ObjectContextManager;
                                    // For a block that is not annotative, the reference gets the
                                    // annotation scale currently set in the drawing as a context.
                                    ObjectContextCollection occ = ocm.GetContextCollection("ACDB_ANNOTATIONSCALES");
                                    blockRef.AddContext(occ.CurrentContext);
                                }
                                else
                                {
                                    // Reset the scale and hide the reference
                                    blockRef.ScaleFactors = new Scale3d(1.0);
                                    // For any other annotative state, the reference gets unit
                                    // scale and is hidden.
                                    blockRef.Visible = false;
                                }

                                // Check if block has attributes
                                var attributables = new Dictionary<ObjectId, ObjectId>();
                                // Each non-constant attribute definition in the new block gets an
                                // AttributeReference placed through the block transform, with the
                                // definition's default text and the scale text style; constant
                                // ones stay in the definition only.
                                if (newBlockRecord.HasAttributeDefinitions)
                                {
                                    // Append attributes
                                    foreach (ObjectId id in newBlockRecord)
                                    {
                                        DBObject obj = acTrans.GetObject(id, OpenMode.ForRead);

                                        // Get the AttributeDefinition object
                                        AttributeDefinition attDef = obj as AttributeDefinition;

                                        // Check if attribute isn't constant
                                        if (attDef != null && !attDef.Constant)
                                        {
                                            // Create new AttributeReference object
                                            AttributeReference attributeReference = new AttributeReference();

                                            // Set the properties of the AttributeReference object
                                            attributeReference.SetAttributeFromBlock(attDef,
                                                blockRef.BlockTransform);

                                            // Set the attribute string(if needed)
                                            attributeReference.TextString =
                                                attDef.TextString;
                                            attributeReference.TextStyleId = ts;
                                            // Add the AttributeRefernce object to the block reference
                                            var id1 = blockRef.AttributeCollection.AppendAttribute
                                                (attributeReference);
                                            acTrans.AddNewlyCreatedDBObject(attributeReference, true);
                                            // This map of reference id to definition id is passed
                                            // to the jig with the transaction and the reference;
                                            // every key is a newly appended attribute, so no
                                            // duplicate is added.
                                            attributables.Add(id1, attDef.ObjectId);
                                        }
                                    }
                               }
                                BlockEntityJig jigBlock = new BlockEntityJig(ed.CurrentUserCoordinateSystem, acTrans, blockRef, attributables);
                                // Any result other than OK returns before Commit, so disposing the
                                // transaction discards the block definition, its entities and the
                                // reference.
                                PromptResult ppr = jigBlock.Run();
                                if (ppr.Status != PromptStatus.OK) return;
                            }
                        }
                    }
                }
                // Save the new block to the database
                acTrans.Commit();
            }
        }

        public override void ShowMessage(Document targetDoc)
        {
            
        }
    }
}
