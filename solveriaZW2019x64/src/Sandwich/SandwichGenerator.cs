/*
 * Builds a block that draws a layered building composition described in an XML file, with hatched
 * layers, a leader ending in a tag circle, per-layer name and thickness labels, and attribute
 * texts, then lets the user place it. Generate deserializes the data, derives every drawing size
 * from its Scale, creates layers and a text style, and then, inside one transaction, adds a
 * uniquely named block definition, fills it, inserts a reference in the current space, builds
 * attribute references and runs a placement jig. The transaction is committed only when the jig
 * returns OK, so cancelling discards the block definition and its reference. SandwichType 1 stacks
 * layers left to right along X; any other value stacks them bottom to top along Y.
 */
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;
using acad_bimtools.Sandwich.Objects;
using MelroBex;
using TalriTor.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Material = acad_bimtools.Sandwich.Objects.Material;

namespace acad_bimtools.Sandwich
{
    /// <summary>
    /// Trida reprezentuje generator pro sablonu Sandwiche
    /// </summary>
    public class SandwichGenerator : BaseGenerator
    {
        /// <summary>
        /// Konstanta udavajici sirku jednoho znaku textu detailu
        /// (udava se v ramci velikosti textu - misto ve vykrese zabere 1.8 nasobek velikosti textu)
        /// </summary>
        private const double TEXT_WIDTH = 1.8;

        /// <summary>
        /// Passes the file arguments to the base class; Generate later reads the XML path from them
        /// as fileArgs.XmlFile.
        /// </summary>
        public SandwichGenerator(ExtractedFileArg fileArgs) : base (fileArgs)
        {

        }

        /// <summary>
        /// Draws into the active document's database and editor, and builds and places the whole
        /// block inside one transaction that is committed only when placement is confirmed.
        /// </summary>
        public override void Generate(Document targetDoc, ProgressForm pf = null, Point2D transformPoint = default(Point2D))
        {

            // The default settings supply the font and width factor used by the text style and by
            // every attribute.
            acad_bimtools.Properties.Settings settings = acad_bimtools.Properties.Settings.Default;

            acad_bimtools.Sandwich.Objects.Sandwich sandwich = null;

            //kontrola existence poskytnutych hodnot z XML souboru
            if ((fileArgs.XmlFile != null) && (System.IO.File.Exists(fileArgs.XmlFile)))
            {
                //nactu hodnoty
                sandwich = XmlParser.DeserializeElement<acad_bimtools.Sandwich.Objects.Sandwich>(fileArgs.XmlFile);
            }

            //kontrola validity dat
            if (sandwich == null)
            {
                // Reached when no path is given, the file does not exist, or deserialization
                // yields null; the leading newline puts the message on its own line.
                throw new Exception("\n" + LocalizationManager.GetString("ErrSandwichDataNotFound"));
            }

            // All sizes grow linearly with Scale; for Scale 50, text height is 100, attribute text
            // 150, circle radius 200, tag offset 300 and the length every layer is drawn to
            // (VYTAZENI) 2000 drawing units.
            double TEXT_HEIGHT = sandwich.Scale * 2.0;
            double ATTR_TEXT_HEIGHT = sandwich.Scale * 3.0;
            double CIRCLE_R = sandwich.Scale * 4.0;
            double TAG_OFFSET = sandwich.Scale * 6.0;
            double VYTAZENI = sandwich.Scale * 40.0;
            // Converts a material width in millimetres to drawing units; at Scale 25 one
            // millimetre is one unit, while at Scale 50 a 150 mm layer becomes 300 units.
            double UNIT_SCALE = sandwich.Scale / 25.0;

            //ziskame aktualni dokument
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            LayerManager lm = new LayerManager();
            // Three layers, each prefixed BT_ and named from a localized string, separate the
            // layer outlines and separators, the leader, circle and texts, and the hatches.
            ObjectId layerId = lm.CreateLayer(doc, "BT_" + LocalizationManager.GetString("SandwichLayerLayer"), Color.FromColorIndex(ColorMethod.ByLayer, 1), LineWeight.LineWeight025);
            ObjectId tagLayerId = lm.CreateLayer(doc, "BT_" + LocalizationManager.GetString("SandwichTagLayer"), Color.FromColorIndex(ColorMethod.ByLayer, 84), LineWeight.LineWeight018);
            ObjectId hatchLayerId = lm.CreateLayer(doc, "BT_" + LocalizationManager.GetString("HatchLayer"), Color.FromColorIndex(ColorMethod.ByLayer, 251), LineWeight.LineWeight018);

            StyleManager sm = new StyleManager();
            // The style name contains the scale, so each scale gets its own style with height
            // TEXT_HEIGHT; attribute heights are set separately below.
            ObjectId styleId = sm.CreateTextStyle(doc, string.Format("BT_{0}", sandwich.Scale), TEXT_HEIGHT, settings.Font, false, false, settings.WidthFactor);

            //spustim lokalni transakci
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // otevru block tabulku
                using (BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
                    //musim overit unikatni nazev bloku
                    string blockName = sandwich.Name;

                    // Suffixes start at 2, and the loop keeps counting until BlockTable.Has finds
                    // no clash; for example, if Wall, Wall 2 and Wall 3 exist, the new block is
                    // named Wall 4.
                    int counter = 2;

                    //pokud block jiz existuje, upravim jeho nazev
                    while (blockTable.Has(blockName))
                    {
                        blockName = string.Format("{0} {1}", sandwich.Name, counter);
                        counter++;
                    }

                    //vytvorim novou definici bloku
                    using (BlockTableRecord blockdef = new BlockTableRecord())
                    {
                        blockdef.Name = blockName;

                        // The table was opened for reading and Add needs write access, so it is
                        // upgraded only once a free name has been found.
                        blockTable.UpgradeOpen();
                        blockTable.Add(blockdef);
                        // Registering the new record with the transaction makes it part of the
                        // change that Commit keeps and an uncommitted disposal drops.
                        tr.AddNewlyCreatedDBObject(blockdef, true);

                        //priprava vychozi cary
                        Line line = null;

                        // Type 1 draws the base line along Y at x 0, and layers then grow to the
                        // right; any other type lays it along X at y 0, and layers grow upward.
                        if (sandwich.SandwichType == 1)
                        {
                            line = new Line(new Point3d(0, 0, 0), new Point3d(0, VYTAZENI, 0));
                        }
                        else
                        {
                            line = new Line(new Point3d(0, 0, 0), new Point3d(VYTAZENI, 0, 0));
                        }

                        line.LayerId = layerId;
                        blockdef.AppendEntity(line);
                        tr.AddNewlyCreatedDBObject(line, true);

                        // Running offset of the next layer from the base line, in drawing units;
                        // after the loop it equals the summed scaled widths and is reused as pos1.
                        double width = 0;

                        // This Z unit normal is shared by every hatch and by the tag circle,
                        // keeping them in the block's XY plane.
                        Vector3d hatchNormal = new Vector3d(0.0, 0.0, 1.0);

                        // Layers are drawn in ascending Order, not list order; for non-vertical
                        // compositions the list is reversed so the highest Order lies on the base
                        // line at y 0 and the lowest on top.
                        List<Material> materials = sandwich.Materials.OrderBy(x => x.Order).ToList();

                        //pokud se nejedna o svislou skladbu, obrat jeji vypis
                        if (sandwich.SandwichType != 1)
                        {
                            materials.Reverse();
                        }

                        //vlastni vykresleni
                        foreach (Material mat in materials)
                        {
                            // With UNIT_SCALE 2, a 150 mm layer occupies 300 units starting from
                            // the current offset.
                            double width_scaled = mat.Width * UNIT_SCALE;

                            //kresleni sraf
                            if (!string.IsNullOrEmpty(mat.Hatch))
                            {
                                // Only a layer with a hatch name gets a closed rectangle, spanning
                                // from the current offset to the offset plus its scaled width
                                // across the full drawing length; it serves only as the hatch
                                // boundary, and layers without a hatch get just their separator
                                // line.
                                Polyline polyline = new Polyline(4);
                                polyline.LayerId = layerId;

                                if (sandwich.SandwichType == 1)
                                {
                                    polyline.AddVertexAt(0, new Point2d(width, 0), 0, 0, 0);
                                    polyline.AddVertexAt(1, new Point2d(width + width_scaled, 0), 0, 0, 0);
                                    polyline.AddVertexAt(2, new Point2d(width + width_scaled, VYTAZENI), 0, 0, 0);
                                    polyline.AddVertexAt(3, new Point2d(width, VYTAZENI), 0, 0, 0);

                                }
                                else
                                {
                                    polyline.AddVertexAt(0, new Point2d(0, width), 0, 0, 0);
                                    polyline.AddVertexAt(1, new Point2d(0, width + width_scaled), 0, 0, 0);
                                    polyline.AddVertexAt(2, new Point2d(VYTAZENI, width + width_scaled), 0, 0, 0);
                                    polyline.AddVertexAt(3, new Point2d(VYTAZENI, width), 0, 0, 0);
                                }

                                polyline.Closed = true;

                                ObjectId polylineId = blockdef.AppendEntity(polyline);
                                tr.AddNewlyCreatedDBObject(polyline, true);

                                // The boundary polyline becomes the single loop of the hatch and
                                // is erased once the hatch has been evaluated, so only the fill
                                // remains visible.
                                ObjectIdCollection hatchLoops = new ObjectIdCollection();
                                hatchLoops.Add(polylineId);

                                using (Hatch hatch = new Hatch())
                                {
                                    hatch.LayerId = hatchLayerId;

                                    hatch.Normal = hatchNormal;
                                    hatch.Elevation = 0;
                                    // The pattern scale follows Scale so that pattern density
                                    // matches the drawing scale; the pattern is looked up by the
                                    // material's Hatch name as a custom pattern.
                                    hatch.PatternScale = sandwich.Scale;
                                    hatch.SetHatchPattern(HatchPatternType.CustomDefined, mat.Hatch);
                                    // The hatch is appended and registered before Associative is
                                    // set and the loop is appended, so these later calls act on an
                                    // object that is already in the database.
                                    blockdef.AppendEntity(hatch);
                                    tr.AddNewlyCreatedDBObject(hatch, true);

                                    hatch.Associative = true;
                                    hatch.AppendLoop(HatchLoopTypes.Default, hatchLoops);

                                    // Computes the fill from the appended loop; this must come
                                    // after AppendLoop.
                                    hatch.EvaluateHatch(true);
                                }

                                //smazu jiz nepotrebny polygon
                                polyline.Erase(true);
                            }

                            //kresleni carek mezi materialy
                            Line subline = null;

                            // The separator marks each layer's far edge at the offset plus its
                            // scaled width; a zero-width material puts it exactly on the previous
                            // separator.
                            if (sandwich.SandwichType == 1)
                            {
                                subline = new Line(new Point3d(width + width_scaled, 0, 0), new Point3d(width + width_scaled, VYTAZENI, 0));
                            }
                            else
                            {  
                                subline = new Line(new Point3d(0, width + width_scaled, 0), new Point3d(VYTAZENI, width + width_scaled, 0));
                            }

                            subline.LayerId = layerId;
                            // The offset advances only after the separator has been built from the
                            // old value, so the next layer starts at this layer's far edge.
                            width += width_scaled;
                            blockdef.AppendEntity(subline);
                            tr.AddNewlyCreatedDBObject(subline, true);                            
                        }

                        //odkazova cara ikony
                        double pos1 = width;
                        double pos2 = 0;
                        double pos3 = 0;
                        // PocatekPopisu is the scaled width of the first drawn layer, so the
                        // leader starts at that layer's midpoint, inside it.
                        double PocatekPopisu = materials[0].Width * UNIT_SCALE;

                        Polyline polyline2 = null;

                        if (sandwich.SandwichType == 1)
                        {
                            // Vertical case: the leader runs from the first layer's midpoint at
                            // height R rightward to pos2, which lies TAG_OFFSET beyond the
                            // composition, then up to pos3 = (count + 2)·R; Scale 50 with widths
                            // 100, 200 and 50 mm gives pos1 700, pos2 1000 and pos3 1000.
                            pos2 = 0 + pos1 + TAG_OFFSET;
                            pos3 = 2 * CIRCLE_R + CIRCLE_R * materials.Count;

                            polyline2 = new Polyline(3);
                            //posun počátku o polovinu šířky prvni vrstvy
                            polyline2.AddVertexAt(0, new Point2d(0 + PocatekPopisu / 2, CIRCLE_R), 0, 0, 0);
                            polyline2.AddVertexAt(1, new Point2d(pos2, CIRCLE_R), 0, 0, 0);
                            polyline2.AddVertexAt(2, new Point2d(pos2, pos3), 0, 0, 0);

                        }
                        else
                        {
                            // Other types: the leader is a single vertical line at x = R, running
                            // from the first layer's midpoint up to pos3 = pos1 + (count + 1)·R,
                            // above the composition's top edge at pos1.
                            pos2 = CIRCLE_R;
                            pos3 = pos1 + CIRCLE_R + CIRCLE_R * materials.Count;

                            polyline2 = new Polyline(2);
                            polyline2.AddVertexAt(0, new Point2d(CIRCLE_R, 0 + PocatekPopisu / 2), 0, 0, 0);
                            polyline2.AddVertexAt(1, new Point2d(CIRCLE_R, pos3), 0, 0, 0);
                        }

                        // Leader, circle, attributes and labels all go on the tag layer, apart
                        // from the outlines and hatches.
                        polyline2.LayerId = tagLayerId;
                        blockdef.AppendEntity(polyline2);
                        tr.AddNewlyCreatedDBObject(polyline2, true);

                        //kruznice ikony
                        Circle circle = new Circle(new Point3d(pos2, pos3 + CIRCLE_R, 0), hatchNormal, CIRCLE_R);
                        // The circle's centre sits one radius above the leader's end, so its
                        // lowest point touches pos3; in the vertical example above, its centre is
                        // at (1000, 1200).
                        circle.LayerId = tagLayerId;
                        blockdef.AppendEntity(circle);
                        tr.AddNewlyCreatedDBObject(circle, true);

                        ////Pridani atributu do bloku   
                        // Atribut ikony textem [ S1 ]
                        using (AttributeDefinition attTag = new AttributeDefinition())
                        {
                            // Middle-centre justification uses AlignmentPoint, so it and Position
                            // are both set to the circle centre to put the default text S1 inside
                            // the circle, using the larger ATTR_TEXT_HEIGHT.
                            attTag.Justify = AttachmentPoint.MiddleCenter;
                            attTag.LockPositionInBlock = true;
                            attTag.Verifiable = true;
                            attTag.Preset = true;
                            attTag.TextStyleId = styleId;
                            attTag.LayerId = tagLayerId;
                            attTag.AlignmentPoint = new Point3d(pos2, pos3 + CIRCLE_R, 0);
                            attTag.Position = new Point3d(pos2, pos3 + CIRCLE_R, 0);
                            attTag.Prompt = LocalizationManager.GetString("PromptSandwichTag") + ": ";
                            attTag.Tag = "OZNACENI_SKLADBY";
                            attTag.TextString = "S1";
                            attTag.Height = ATTR_TEXT_HEIGHT;
                            attTag.WidthFactor = settings.WidthFactor;
                            blockdef.AppendEntity(attTag);
                        }

                        //prikreslim pokud je zadana hodnota soucinitele U
                        if (!string.IsNullOrEmpty(sandwich.UValue))
                        {
                            // Atribut U = 0.00 W.m²/K
                            using (AttributeDefinition attUValue = new AttributeDefinition())
                            {
                                // Added only when the XML supplies a U value; the string is
                                // inserted into the text as given, so its number format comes from
                                // the file.
                                attUValue.Justify = AttachmentPoint.MiddleCenter;
                                attUValue.LockPositionInBlock = true;
                                attUValue.Verifiable = false;
                                attUValue.Preset = true;
                                attUValue.TextStyleId = styleId;
                                attUValue.LayerId = tagLayerId;
                               
                                Point3d placement = new Point3d();
                                // Placed four text heights below the base: at the composition's
                                // right edge for type 1, and at the middle of the drawing length
                                // otherwise.
                                if (sandwich.SandwichType == 1)
                                {
                                    placement = new Point3d(pos1, -TEXT_HEIGHT * 4, 0);
                                }
                                else
                                {
                                    placement = new Point3d(VYTAZENI / 2, -TEXT_HEIGHT * 4, 0);
                                }
                                attUValue.AlignmentPoint = placement;
                                attUValue.Position = placement;                                

                                attUValue.Prompt = LocalizationManager.GetString("UValue") + ": ";
                                attUValue.Tag = "SOUCINITEL_U";
                                attUValue.TextString = string.Format("U = {0} W.m²/K", sandwich.UValue);
                                attUValue.Height = TEXT_HEIGHT;
                                attUValue.WidthFactor = settings.WidthFactor;
                                blockdef.AppendEntity(attUValue);
                            }
                        }

                        // Atribut Celková tlouštka 000 mm
                        using (AttributeDefinition attTotalWidth = new AttributeDefinition())
                        {
                            // Sits two text heights below the base, above the U value line and at
                            // the same x; its number comes from the TotalWidth field in the XML,
                            // not from the summed widths drawn here.
                            attTotalWidth.Justify = AttachmentPoint.MiddleCenter;
                            attTotalWidth.LockPositionInBlock = true;
                            attTotalWidth.Verifiable = false;
                            attTotalWidth.Preset = true;
                            attTotalWidth.TextStyleId = styleId;
                            attTotalWidth.LayerId = tagLayerId;

                            Point3d placement = new Point3d();
                            if (sandwich.SandwichType == 1)
                            {
                                placement = new Point3d(pos1, -TEXT_HEIGHT * 2, 0);
                            }
                            else
                            {
                                placement = new Point3d(VYTAZENI / 2, -TEXT_HEIGHT * 2, 0);
                            }
                            attTotalWidth.AlignmentPoint = placement;
                            attTotalWidth.Position = placement;

                            attTotalWidth.Prompt = LocalizationManager.GetString("total_thickness") + ": ";
                            attTotalWidth.Tag = "CELKOVA_TLOUSTKA";
                            attTotalWidth.TextString = string.Format(LocalizationManager.GetString("STR_THICKNESS") + " {0} mm", sandwich.TotalWidth);
                            attTotalWidth.Height = TEXT_HEIGHT;
                            attTotalWidth.WidthFactor = settings.WidthFactor;
                            blockdef.AppendEntity(attTotalWidth);
                        }

                        //upravim Y pro vykresleni popisu skladby
                        if (sandwich.SandwichType == 1)
                        {
                            // Vertical case: label rows start at y = 2R, on the leader's rising
                            // part, and the list is reversed again so the highest Order is in the
                            // bottom row and the lowest Order, the leftmost layer, is in the top
                            // row.
                            width = 2 * CIRCLE_R;
                            materials.Reverse();
                        }
                        else
                        {
                            // Other types keep the reversed list and start one radius above the
                            // composition's top edge, so labels run bottom to top in the same
                            // order as the layers.
                            width = pos1 + CIRCLE_R;
                        }

                        //vykreslim popisy skladby
                        double pos_y_skladby = width;
                        //max sirka textu
                        double nejsirsi_text = 0;

                        // popisy materialu
                        for (int i = 0; i < materials.Count; i++)
                        {
                            // carka
                            using (Line curve = new Line(new Point3d(pos2, width, 0), new Point3d(pos2 + TEXT_HEIGHT, width, 0)))
                            {
                                // Each row gets a tick one text height long, running from the
                                // leader at x = pos2, with the material name starting half a text
                                // height after the tick, middle-left aligned on the row.
                                curve.LayerId = tagLayerId;

                                blockdef.AppendEntity(curve);
                                tr.AddNewlyCreatedDBObject(curve, true);
                            }

                            using (MText text = new MText())
                            {
                                text.Contents = materials[i].Name;
                                text.Attachment = AttachmentPoint.MiddleLeft;
                                text.Location = new Point3d(pos2 + TEXT_HEIGHT + TEXT_HEIGHT / 2, width, 0);
                                text.TextStyleId = styleId;
                                text.TextHeight = TEXT_HEIGHT;
                                text.LayerId = tagLayerId;

                                blockdef.AppendEntity(text);
                                tr.AddNewlyCreatedDBObject(text, true);
                            }

                            // Rows are one radius apart, so the last row lies one radius below the
                            // leader's end: at (count + 1)·R for type 1, and at pos1 + count·R
                            // otherwise.
                            width += CIRCLE_R;

                            //vypocet sirky textu, ktere bude vedle
                            double pot = materials[i].Name.Length * TEXT_WIDTH * sandwich.Scale;

                            //ulozeni maximalni hodnoty
                            if (nejsirsi_text < pot)
                            {
                                // The estimate is character count × TEXT_WIDTH × Scale, which is
                                // 0.9 text heights per character because TEXT_HEIGHT is 2·Scale; a
                                // five-character name at Scale 50 gives 450, and the largest
                                // estimate sets where the thickness column ends.
                                nejsirsi_text = pot;
                            }
                        }

                        //popisy sirky

                        for (int i = 0; i < materials.Count; i++)
                        {
                            // Zero-width layers get no thickness text, but the row position below
                            // still advances, keeping every thickness on the same row as its name.
                            if (materials[i].Width != 0)
                            {
                                using (MText text = new MText())
                                {                                   
                                    // Shows the unscaled millimetre value from the XML,
                                    // right-aligned at pos2 + 1.5 text heights + the widest name
                                    // estimate, so all thicknesses end in one column.
                                    text.Contents = string.Format("{0} mm", materials[i].Width);
                                    text.Attachment = AttachmentPoint.MiddleRight;
                                    text.Location = new Point3d(nejsirsi_text + pos2 + TEXT_HEIGHT + TEXT_HEIGHT / 2, pos_y_skladby, 0);
                                    text.TextStyleId = styleId;
                                    text.TextHeight = TEXT_HEIGHT;
                                    text.LayerId = tagLayerId;

                                    blockdef.AppendEntity(text);
                                    tr.AddNewlyCreatedDBObject(text, true);
                                }
                            }

                            pos_y_skladby += CIRCLE_R;
                        }

                        //definice bloku musi byt ukoncena
                        if (blockdef != null)
                        {
                            // Pridam blok do aktualni pracovni plochy ve vybranem meritku
                            using (BlockTableRecord space = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord)
                            {
                                // The reference is inserted at the block origin and then
                                // transformed by the current UCS, so the block lies in the user's
                                // coordinate system before the jig moves it.
                                BlockReference blockref = new BlockReference(new Point3d(0, 0, 0), blockdef.ObjectId);
                                blockref.TransformBy(ed.CurrentUserCoordinateSystem);

                                space.AppendEntity(blockref);
                                tr.AddNewlyCreatedDBObject(blockref, true);

                                //dodatecne nastaveni pro annotative bloky
                                if (blockdef.Annotative == AnnotativeStates.False)
                                {
                                    ObjectContextCollection contextCollection = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                                    blockref.AddContext(contextCollection.CurrentContext);                                   
                                }
                                else
                                {
                                    blockref.ScaleFactors = new Scale3d(1);
                                    blockref.Visible = false;
                                }

                                //pokud ma blok atributy, vytvorim jejich reference, nastavim jim styl popisku a doplnim
                                Dictionary<ObjectId, ObjectId> dvojice = new Dictionary<ObjectId, ObjectId>();
                                // The map pairs each new attribute reference with its definition
                                // and is handed to the jig together with the reference.
                                if (blockdef.HasAttributeDefinitions)
                                {
                                    foreach (ObjectId id in blockdef)
                                    {
                                        AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;

                                        // Constant definitions are skipped; each other definition
                                        // gets a reference positioned through the block transform,
                                        // seeded with the definition's default text and given this
                                        // scale's text style.
                                        if (attDef != null && !attDef.Constant)
                                        {
                                            AttributeReference objAttr = new AttributeReference();
                                            objAttr.SetAttributeFromBlock(attDef, blockref.BlockTransform);

                                            objAttr.TextString = attDef.TextString;
                                            objAttr.TextStyleId = styleId;

                                            ObjectId attId = blockref.AttributeCollection.AppendAttribute(objAttr);
                                            tr.AddNewlyCreatedDBObject(objAttr, true);

                                            dvojice.Add(attId, attDef.ObjectId);
                                        }
                                    }
                                }


                                // The jig receives the current UCS, the open transaction, the
                                // reference and the attribute map, and its prompt status decides
                                // whether anything is kept.
                                BlockEntityJig ji = new BlockEntityJig(ed.CurrentUserCoordinateSystem, tr, blockref, dvojice);

                                PromptStatus pr = ji.Run();

                                //pri stisku ESC se transakce nepotvrdi
                                if (pr != PromptStatus.OK)
                                {
                                    // Returning here skips Commit, so disposing the transaction
                                    // discards the block definition, its entities and the inserted
                                    // reference.
                                    return;
                                }
                            }
                        }
                    }
                }

                //ulozim provedene zmeny
                tr.Commit();
            }
        }

        /// <summary>
        /// This generator reports nothing, so the method is left empty.
        /// </summary>
        public override void ShowMessage(Document targetDoc)
        {
            //nereprezentuje se
        }
    }
}
