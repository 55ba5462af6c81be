/*
 * Turns an SVG description of a cadastral map into drawing entities in a ZwCAD document. Generate
 * deserializes the SVG and then walks its group tree twice. PreprocessGroup first places
 * orthoimages, creates layers and text styles, and fills two name-keyed lookup tables plus a
 * progress total. ProcessGroup then reads those tables and draws paths, lines, labels, symbol
 * blocks and block references into model space inside one transaction, mapping every coordinate as
 * (point minus SVG origin) times the unit multiplier. Parcel boundaries and parcel labels carry
 * their SVG id in an extension-dictionary xrecord that GetExtensionDict can read back.
 */
using acad_bimtools.Cadastre.Objects;
using acad_bimtools.Common.Generator;
using TalriTor.Common;
using MelroBex;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Circle = ZwSoft.ZwCAD.DatabaseServices.Circle;
using Group = acad_bimtools.Cadastre.Objects.Group;
using Line = ZwSoft.ZwCAD.DatabaseServices.Line;
using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;

namespace acad_bimtools.Cadastre
{
    /// <summary>
    /// Generátor výkresu katastr. mapy
    /// </summary>
    public class MapGenerator : BaseGenerator
    {
        /// <summary>
        /// Path of an SVG produced from a VFK file. When it is not null, Generate writes it into
        /// fileArgs.DownloadFile, so it replaces the downloaded file for this and any later reading
        /// of fileArgs.
        /// </summary>
        public string SvgFromVfkFile { get; set; }

        #region Initialization

        /// <summary>
        /// fileArgs, which Generate uses to find the SVG, is handed to the base generator.
        /// </summary>
        public MapGenerator(Common.ExtractedFileArg fileArgs) : base(fileArgs)
        {
        }

        #endregion Initialization

        /// <summary>
        /// Starts true and becomes false only when Generate fails to deserialize the SVG.
        /// ShowMessage reads it to decide whether to zoom and report completion.
        /// </summary>
        private bool isGenerated = true;

        // Add extension dictionary for the entity
        public void AddExtensionDict(ZwSoft.ZwCAD.DatabaseServices.Transaction tx, string name, ObjectId entId, string value)
        {
            // Stores value as a single text xrecord under name in the entity's extension
            // dictionary, using the caller's transaction, so it persists only if that transaction
            // commits. The entity is opened for read and upgraded only long enough to create the
            // dictionary, then downgraded again.
            DBObject ent = tx.GetObject(entId, OpenMode.ForRead);
            if (ent.ExtensionDictionary == ObjectId.Null)
            {
                ent.UpgradeOpen();
                ent.CreateExtensionDictionary();
                ent.DowngradeOpen();
            }
            DBDictionary extDict = tx.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
            // If an entry with this name already exists nothing is written, so the first value
            // stored for an entity wins and a later call with another value leaves the original
            // xrecord untouched.
            if (!extDict.Contains(name))
            {
                using (Xrecord xRec = new Xrecord())
                {
                    extDict.UpgradeOpen();
                    using (ResultBuffer resBuff = new ResultBuffer())
                    {
                        // create xrecord and store name
                        resBuff.Add(new TypedValue((int)DxfCode.Text, value));
                        // set xrecord data to result buffer
                        xRec.Data = resBuff;
                        // add xrecord to extension dictionary and transaction
                        extDict.SetAt(name, xRec);
                        // The xrecord is registered with the transaction after SetAt so the
                        // database owns it and it is saved on commit.
                        tx.AddNewlyCreatedDBObject(xRec, true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads back what AddExtensionDict wrote. It opens its own transaction under a document
        /// lock, finds the xrecord under name and returns the value of its first TypedValue whose
        /// type code equals dxfCode. For a parcel polyline, passing "parcel" and DxfCode.Text
        /// returns the stored id string. Returns null when there is no extension dictionary, no
        /// entry with that name, or no value with that code.
        /// </summary>
        public object GetExtensionDict(Document doc, string name, ObjectId entId, DxfCode dxfCode)
        {
            object result = null;
            using (doc.LockDocument())
            {
                // The transaction is only read from and never committed; disposing it ends it
                // without changing the database.
                using (Transaction tx = doc.Database.TransactionManager.StartTransaction())
                {
                    // check if entity has extension dictionary
                    DBObject ent = tx.GetObject(entId, OpenMode.ForRead);
                    if (ent.ExtensionDictionary != ObjectId.Null)
                    {
                        // get extension dictionary
                        DBDictionary extDic = tx.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                        if (extDic.Contains(name))
                        {
                            // get xrecord
                            ObjectId xRecId = extDic.GetAt(name);
                            Xrecord xRec = tx.GetObject(xRecId, OpenMode.ForRead) as Xrecord;
                            var enumerator = xRec.Data.GetEnumerator();
                            while (enumerator.MoveNext())
                            {
                                TypedValue typedValue = enumerator.Current;
                                //Find my string
                                if (typedValue.TypeCode == (short)dxfCode)
                                {
                                    result = typedValue.Value;
                                    // Stops at the first match, so when several values share the
                                    // code only the first is returned.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        #region Generation

        /// <summary>
        /// Generate map
        /// </summary>
        /// <param name="targetDoc">Cílový dokument</param>
        /// <param name="transformPoint">Transformační bod</param>
        public override void Generate(Document targetDoc, ProgressForm pf = null, Point2D transformPoint = default)
        {
            // settings supplies the font and width factor used for text styles and labels.
            var settings = Properties.Settings.Default;

            if (SvgFromVfkFile != null)
                fileArgs.DownloadFile = SvgFromVfkFile;

            // Deserialization returning null stops the run before the document is touched and
            // marks it as not generated, so ShowMessage stays silent.
            var svg = XmlParser.DeserializeElement<Svg>(fileArgs.DownloadFile);
            if (svg == null)
            {
                isGenerated = false;
                return;
            }

            // With no target document nothing is drawn, yet the run still counts as generated.
            if (targetDoc != null)
            {
                // transformation of coordinates
                double multiply = svg.Units;
                // A zero Units value would collapse every coordinate to 0, so the multiplier falls
                // back to 1.
                if (multiply == 0.0)
                    multiply = 1.0;     // 1 Unit = 1000 mm

                // get svg origin
                Point svgOrigin = svg.GetOrigin();
                // The origin is moved by the transform point only when neither coordinate equals
                // the negated transform point. For origin (100, 200) and transform point (10, 20)
                // it becomes (90, 180), and every later point is measured from that shifted
                // origin. With the default transform point the shift is zero.
                if(svgOrigin.X != -transformPoint.X && svgOrigin.Y != -transformPoint.Y)
                {
                    svgOrigin.X -= transformPoint.X;
                    svgOrigin.Y -= transformPoint.Y;
                }

                // preprocess polygons
                var layerDefinitions = new Dictionary<string, KeyValuePair<ObjectId, Color>>();
                var textStyleDefinitions = new Dictionary<string, ObjectId>();
                var elementCount = 0;
                // The preprocessing pass must finish before the drawing pass, because ProcessGroup
                // indexes layerDefinitions and textStyleDefinitions by name and would throw for a
                // layer or style that was never registered. Images are placed during this pass,
                // each in its own committed transaction.
                foreach (Group group in svg.Groups)
                {
                    PreprocessGroup(group, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions,
                        textStyleDefinitions, settings);
                }

                // The progress maximum is the sum of paths, labels, symbols, uses and lines
                // counted during preprocessing.
                if (pf != null)
                {
                    pf.SetMaximum(elementCount);
                    pf.Format = LocalizationManager.GetString("GenProgress", '\n');
                }

                // generate doc
                using (Transaction tx = targetDoc.Database.TransactionManager.StartTransaction())
                {
                    // All entities of the drawing pass share this single transaction. An exception
                    // in any group therefore leaves none of them in the drawing; only the commit
                    // after the last group keeps them.
                    using (BlockTable bt = tx.GetObject(targetDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable)
                    {
                        // Model space is opened for write once and passed down the whole recursion
                        // as the container for paths, lines, labels and block references.
                        BlockTableRecord btr =
                            bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                        try
                        {
                            foreach (Group group in svg.Groups)
                            {
                                ProcessGroup(group, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions,
                                    textStyleDefinitions, settings, btr, tx, bt, pf);
                            }

                            tx.Commit();
                        }
                        finally
                        {
                            btr?.Dispose();
                        }
                    }
                }
            }
            isGenerated = true;
        }

        /// <summary>
        /// Processes the group.
        /// </summary>
        private void ProcessGroup(Group group, Point svgOrigin, double multiply, Document targetDoc, 
            ref int elementCount,
            Dictionary<string, KeyValuePair<ObjectId, Color>> layerDefinitions,
            Dictionary<string, ObjectId> textStyleDefinitions,
            Properties.Settings settings,
            BlockTableRecord modelSpace, ZwSoft.ZwCAD.DatabaseServices.Transaction tx, BlockTable bt, ProgressForm pf)
        {
            // Draws one group depth first: subgroups, then paths, lines, labels, symbol
            // definitions and symbol uses. This tag name is the xrecord key that links drawn
            // parcel geometry and texts to their SVG id.
            const string associationName = "parcel";
            // Only groups on these two layer names tag their polylines and labels with the parcel
            // id. Each subgroup decides this from its own layer, which may be inherited.
            bool hasParcelText = group.Layer == "BT_text_parcel" || group.Layer == "BT_hranice_parcel";
            // Without a layer name, entities go to the drawing's current layer and lineColor stays
            // null.
            ObjectId lid = targetDoc.Database.Clayer;
            Color lineColor = null;

            if (!string.IsNullOrEmpty(group.Layer))
            {
                // PreprocessGroup registered every non-empty layer name, so this lookup succeeds
                // after a normal preprocessing pass. When several groups share a name, the entry
                // registered first is used.
                lid = layerDefinitions[group.Layer].Key;
                lineColor = layerDefinitions[group.Layer].Value;
            }

            // Set a text style for the Text
            ObjectId textStyleId = ObjectId.Null;
            if (!string.IsNullOrEmpty(group.TextStyle))
            {
                // A style name found here was registered during preprocessing with the id returned
                // by the style manager.
                textStyleId = textStyleDefinitions[group.TextStyle];
            }

            foreach (Group subGroup in group.Groups)
            {
                // A subgroup without its own layer inherits the parent's before being drawn.
                // Preprocessing saw it with no layer, so the inherited name resolves through the
                // entry the parent registered. The assignment changes the subgroup object itself.
                if (subGroup.Layer == null)
                {
                    subGroup.Layer = group.Layer;
                }
                ProcessGroup(subGroup, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions, textStyleDefinitions, settings, modelSpace, tx, bt, pf);
            }

            foreach (Objects.Path path in group.Paths)
            {
                // Only the subpaths are drawn in model space, so a path yielding none adds no
                // geometry here but still counts one progress step. Symbol paths below fall back
                // to the whole path instead.
                var subPath = path.GetSubPaths().ToList();
                if (subPath.Count > 0)
                {
                    foreach (Objects.Path subpath in subPath)
                    {
                        CreateAndAddPolyline(group, subpath, lineColor, svgOrigin, multiply, lid, modelSpace, tx, targetDoc, hasParcelText);
                    }
                }
                pf?.Increment(1);
            }

            // create lines
            foreach (var line in group.Lines)
            {
                // Lines go on the group's layer with the same origin and multiplier as paths.
                using (Line l = GetLine(line, svgOrigin, multiply, lid))
                {
                    modelSpace.AppendEntity(l);
                    tx.AddNewlyCreatedDBObject(l, true);
                }
            }

            try
            {
                foreach (var label in group.Labels)
                {
                    // Empty or null label text produces no entity and no progress step.
                    if (!string.IsNullOrEmpty(label.Text))
                    {
                        Database db = targetDoc.Database;
                        using (var dbText = new DBText())
                        {
                            dbText.SetDatabaseDefaults(db);
                            dbText.TextString = label.Text;

                            if (textStyleId != ObjectId.Null)
                                dbText.TextStyleId = textStyleId;

                            // FontSize is in SVG units, so it is scaled like the coordinates: size
                            // 2.5 with multiplier 1000 gives a height of 2500.
                            dbText.Height = label.FontSize * multiply;
                            dbText.WidthFactor = settings.WidthFactor;
                            
                            dbText.LayerId = lid;

                            dbText.Position = new Point3d((label.X - svgOrigin.X) * multiply,
                                (label.Y - svgOrigin.Y) * multiply, 0);

                            // Justification comes from the label's horizontal and vertical
                            // anchors; see GetAttachmentPoint.
                            dbText.Justify = GetAttachmentPoint(label);

                            // For any justification other than left baseline, the text is placed
                            // by its alignment point, so the same mapped point is set there too.
                            // AdjustAlignment then recomputes the text geometry against the
                            // database.
                            if (!dbText.IsDefaultAlignment)
                            {
                                dbText.AlignmentPoint = new Point3d((label.X - svgOrigin.X) * multiply,
                                    (label.Y - svgOrigin.Y) * multiply, 0);
                            }

                            dbText.Rotation = label.GetRotation();

                            dbText.AdjustAlignment(db);

                            ObjectId dbTextId = modelSpace.AppendEntity(dbText);
                            tx.AddNewlyCreatedDBObject(dbText, true);
                            // Only parcel-layer labels that carry an id are tagged. The tag is
                            // written after the text is appended because the extension dictionary
                            // needs an object that is already in the database.
                            if (hasParcelText && label.Id != null)
                            {
                                AddExtensionDict(tx, associationName, dbTextId, label.Id);
                            }
                            pf?.Increment(1);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // The stack trace goes to the console and the exception is rethrown unchanged, so
                // Generate's transaction ends without a commit.
                Console.WriteLine(e.StackTrace);
                throw;
            }
        
            // Symbol geometry is stored in the block definition in raw SVG units relative to (0,
            // 0). Scaling and placement happen later through each block reference's scale factors
            // and insertion point.
            Point symbOrigin = new Point {X = 0, Y = 0};
            double symbMul = 1;
            foreach (var symb in group.Symbols)
            {

                ObjectId symbolId = ObjectId.Null;
                // A block already named by the symbol id is reused as is, so a symbol defined in
                // an earlier group or an earlier run is never redrawn or updated.
                if (bt.Has(symb.Id))
                    symbolId = bt[symb.Id];
                else
                {
                    using (BlockTableRecord symbDef = new BlockTableRecord())
                    {
                        symbDef.Name = symb.Id;
                        symbDef.Comments = symb.Description;
                        symbDef.Units = UnitsValue.Undefined;// Unitless

                        // Generate opened the block table for read, so it is upgraded only when a
                        // new definition has to be added.
                        bt.UpgradeOpen();
                        symbolId = bt.Add(symbDef);
                        tx.AddNewlyCreatedDBObject(symbDef, true);

                        if (symb.Paths != null)
                        {
                            foreach (Objects.Path path in symb.Paths)
                            {
                                var subPaths = path.GetSubPaths().ToList();
                                if (subPaths.Count > 0)
                                {
                                    foreach (Objects.Path subpath in subPaths)
                                    {
                                        // Symbol polylines take the group's layer but never carry
                                        // a parcel tag.
                                        CreateAndAddPolyline(group, subpath, lineColor, symbOrigin, symbMul, lid, symbDef, tx, targetDoc, false);
                                    }
                                }
                                else
                                    CreateAndAddPolyline(group, path, lineColor, symbOrigin, symbMul, lid, symbDef, tx, targetDoc, false);

                            }
                        }

                        if (symb.Circles != null)
                        {
                            foreach (var circle in symb.Circles)
                            {
                                // Circle radii are copied without scaling, which matches the
                                // multiplier of 1 used for symbol geometry.
                                using (Circle c = GetCircle(circle, symbOrigin, symbMul, lid))
                                {
                                    symbDef.AppendEntity(c);
                                    tx.AddNewlyCreatedDBObject(c, true);
                                }
                            }
                        }
                        if (symb.Lines != null)
                        {
                            // create lines
                            foreach (var line in symb.Lines)
                            {
                                using (Line l = GetLine(line, symbOrigin, symbMul, lid))
                                {
                                    symbDef.AppendEntity(l);
                                    tx.AddNewlyCreatedDBObject(l, true);
                                }
                            }
                        }
                    }
                }
                // One progress step per symbol, whether it was newly defined or already existed.
                pf?.Increment(1);
            }

            // Uses run after this group's symbols, so a use can refer to a symbol defined in the
            // same group or in any group processed earlier.
            foreach (Use use in group.Uses)
            {
                if (bt.Has(use.GetSymbolId()))
                {
                    using (BlockReference blockReference = new BlockReference(GetTransformedPoint3d(use.GetPosition(), svgOrigin, multiply), bt[use.GetSymbolId()]))
                    {
                        blockReference.LayerId = lid;
                        blockReference.Rotation = use.GetRotation();
                        // Scaling X and Y by the multiplier turns the raw SVG units of the symbol
                        // geometry into drawing units, matching the mapped insertion point.
                        blockReference.ScaleFactors = new Scale3d(multiply, multiply, 1.0);
                        modelSpace.AppendEntity(blockReference);
                        tx.AddNewlyCreatedDBObject(blockReference, true);
                    }
                }
                else
                {
                    // For a missing block, the number after the prefix is parsed, and a failed
                    // parse leaves id at 0. Ids 1001 to 1015 are skipped silently and any other id
                    // is reported: "BT_symbol_1005" prints nothing, while "BT_symbol_2000" or a
                    // non-numeric id prints MissingSymbol. No block reference is created in either
                    // case.
                    int.TryParse(use.GetSymbolId().Replace("BT_symbol_", ""), out var id);
                    if (id <1001 || id > 1015)
                    {
                        targetDoc.Editor.WriteMessage($"\nMissingSymbol:{use.GetSymbolId()}");
                    }
                }
                pf?.Increment(1);
            }
        }
        private void PreprocessGroup(Group group, Point svgOrigin, double multiply, Document targetDoc,
            ref int elementCount,
            Dictionary<string, KeyValuePair<ObjectId, Color>> layerDefinitions,
            Dictionary<string, ObjectId> textStyleDefinitions,
            Properties.Settings settings)
        {
            // Registers what ProcessGroup needs by name, depth first with subgroups before the
            // group itself. Where a subgroup and its parent share a layer or style name, the
            // subgroup's entry is the one kept.
            foreach (Group subGroup in group.Groups)
            {
                PreprocessGroup(subGroup, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions, textStyleDefinitions, settings);
            }

            // Orthoimages whose source file exists are inserted right away through PlaceImage's
            // own transaction. A failure only prints a message, and preprocessing continues.
            if (group.Images.Count > 0)
            {
                foreach (var image in group.Images)
                {
                    if (image.ImageFilePathExists)
                    {
                        bool result = PlaceImage(image, group, svgOrigin, multiply, targetDoc);
                        if (!result)
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nCannot insert orthomap image!");
                    }
                }
            }

            // These totals set the progress maximum; subgroups have already added their own counts
            // through the recursion.
            elementCount += group.Paths.Count;
            elementCount += group.Labels.Count;
            elementCount += group.Symbols.Count;
            elementCount += group.Uses.Count;
            elementCount += group.Lines.Count;

            // create a line layer and get its line color for holes
            ObjectId lid = ObjectId.Null;
            Color lineColor = null;

            // A layer is created only when both a layer name and a color are given. The color is a
            // comma-separated decimal triple such as "255,128,0". Convert.ToByte throws for values
            // outside 0 to 255 or for non-numeric parts, and fewer than three parts raise an index
            // error.
            if (!string.IsNullOrEmpty(group.Layer) && !string.IsNullOrEmpty(group.Color))
            {
                string[] colorRgb = group.Color.Split(',');
                lineColor = Color.FromRgb(Convert.ToByte(colorRgb[0]), Convert.ToByte(colorRgb[1]), Convert.ToByte(colorRgb[2]));
                lid = CreateLayer(targetDoc, group.Layer, lineColor, (LineWeight)group.LineWeight);
            }
            else
            {
                // set current layer as layer
                lid = targetDoc.Database.Clayer;
            }

            // set a value to dictionary
            if (!string.IsNullOrEmpty(group.Layer) && !layerDefinitions.ContainsKey(group.Layer))
            {
                // The first registration of a name wins. Later groups with the same layer name
                // still call CreateLayer above but do not change the stored entry. A name without
                // a color is stored with the current layer and a null color.
                layerDefinitions.Add(group.Layer, new KeyValuePair<ObjectId, Color>(lid, lineColor));
            }

            ObjectId tsid = ObjectId.Null;

            // create text style
            if (!string.IsNullOrEmpty(group.TextStyle))
            {
                // The style name gets a unit suffix: multiplier 1000 gives "_mm", multiplier 1
                // gives "_m", and any other multiplier keeps the bare name. The font size is
                // scaled by the multiplier, like label heights.
                string styleName = group.TextStyle;
                if (multiply == 1000.0)
                    styleName = group.TextStyle + "_mm";
                if (multiply == 1.0)
                    styleName = group.TextStyle + "_m";
                tsid = styleManager.CreateTextStyle(targetDoc, styleName,
                    group.FontSize * multiply, settings.Font, group.IsBold,
                    group.IsItalic, settings.WidthFactor);
            }

            // set a value to dictionary
            if (!string.IsNullOrEmpty(group.TextStyle) && !textStyleDefinitions.ContainsKey(group.TextStyle))
            {
                // As with layers, the first style id registered under a name is the one labels
                // use.
                textStyleDefinitions.Add(group.TextStyle, tsid);
            }
        }

        #endregion Generation

        #region Helpers

        /// <summary>
        /// Compares two point sequences position by position with exact floating-point equality.
        /// Sequences of different length are never equal, and two empty sequences are.
        /// </summary>
        private bool AreSame(IEnumerable<Point> pointsSubpath, IEnumerable<Point> points)
        {
            Point[] a = pointsSubpath.ToArray();
            Point[] b = points.ToArray();

            if (a.Length == b.Length)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    if (a[i].X != b[i].X || a[i].Y != b[i].Y)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;

        }


        /// <summary>
        /// Creates and appends a polyline.
        /// </summary>
        private void CreateAndAddPolyline(Group group, Objects.Path path, Color clr, Point svgOrigin, double multiply, ObjectId layerId, BlockTableRecord modelSpace, ZwSoft.ZwCAD.DatabaseServices.Transaction tx, Document targetDoc, bool hasParcelId)
        {
            // create polygon
            using (Polyline polyLine = new Polyline())
            {
                // Builds a polyline with one vertex per segment end point, each mapped through the
                // origin and multiplier. It is appended to the given block record, which is either
                // model space or a symbol definition, and optionally tagged with the path id.
                polyLine.LayerId = layerId;
                int i = 0;
                foreach (var seg in path.GetSegments())
                {
                    var pt = GetTransformedPoint2d(seg.Coords, svgOrigin, multiply);
                    polyLine.AddVertexAt(i, pt, 0, 0, 0);

                    // A polyline bulge belongs to the vertex where its arc starts, so an arc
                    // segment ending at vertex i sets the bulge on vertex i-1; an arc as the very
                    // first segment has no start vertex and is ignored. The bulge is a ratio and
                    // needs no scaling: a bulge of 1 gives a half circle between the two vertices.
                    if (seg.IsArc && seg.ArcParams != null)
                    {
                        if (i > 0)
                        {
                            polyLine.SetBulgeAt(i-1, seg.ArcParams.Bulge);
                        }
                    }

                    i++;
                }

                // Closing adds a segment from the last vertex back to the first.
                polyLine.Closed = path.Closed;

                ObjectId plineId = modelSpace.AppendEntity(polyLine);
                tx.AddNewlyCreatedDBObject(polyLine, true);
                // Tagging needs the id returned by AppendEntity, so it follows the append.
                if (hasParcelId && path.Id != null)
                {
                    AddExtensionDict(tx, "parcel", plineId, path.Id);
                }
            }
        }

        /// <summary>
        /// Gets the circle.
        /// </summary>
        /// <param name="circle">The circle.</param>
        /// <param name="svgOrigin">The SVG origin coordinates.</param>
        /// <param name="multiply">The multiplication ratio.</param>
        /// <param name="layerId">The layer identifier.</param>
        /// <returns>Returns circle with inserted entries</returns>
        private Circle GetCircle(Objects.Circle circle, Point svgOrigin, double multiply, ObjectId layerId)
        {
            // Maps the center through the origin and multiplier but copies the radius unchanged;
            // the circle lies in the XY plane.
            return new Circle
            {
                Center = GetTransformedPoint3d(circle.GetCenter(), svgOrigin, multiply),
                Radius = circle.R,
                Normal = new Vector3d(0, 0, 1),
                LayerId = layerId
            };
        }

        /// <summary>
        /// Gets the line.
        /// </summary>
        private Line GetLine(Objects.Line line, Point svgOrigin, double multiply, ObjectId layerId)
        {
            // Both end points use the same mapping as polyline vertices, so lines meet polylines
            // drawn from the same SVG coordinates.
            return new Line
            {
                StartPoint = GetTransformedPoint3d(line.GetPoint1(), svgOrigin, multiply),
                EndPoint = GetTransformedPoint3d(line.GetPoint2(), svgOrigin, multiply),
                LayerId = layerId
            };
        }

        private Color GetColorFromStyle(string style)
        {
            // Reads the stroke color out of an inline style string: "fill:none;stroke:#ff8000"
            // yields RGB 255, 128, 0. The first part containing "stroke" anywhere decides, which
            // also matches names such as "stroke-width". Black, whether hex or named, comes back
            // as null, meaning no explicit color.
            try
            {
                // Split styles
                string[] styles = style.Split(';');
                foreach (var subStyle in styles)
                {
                    // find a stroke style
                    if (subStyle.IndexOf("stroke", StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        // The text after the first colon is the value. A part without a colon
                        // throws, which ends in the catch below and returns null.
                        string color = subStyle.Split(':')[1].Trim();
                        if (color.StartsWith("#"))
                        {
                            // hex color
                            int red = int.Parse(color.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                            int green = int.Parse(color.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                            int blue = int.Parse(color.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);

                            // black line will not appear, so do not change it
                            if (red == 0 && green == 0 && blue == 0)
                                return null;

                            return Color.FromRgb((byte)red, (byte)green, (byte)blue);
                        }
                        // Any value not starting with "#" goes to the name table.
                        return NamedColorToColor(color);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        private Color NamedColorToColor(string colorName)
        {
            // Maps basic named colors to RGB values, ignoring case. "black" returns null, like
            // black in hex, while an unknown name returns an explicit RGB 0, 0, 0 color rather
            // than null.
            Color clr = new Color();
            switch (colorName.ToLower())
            {
                case "red":
                    clr = Color.FromRgb(255, 0, 0); // red
                    break;

                case "green":
                    clr = Color.FromRgb(0, 128, 0); // Green
                    break;

                case "blue":
                    clr = Color.FromRgb(0, 0, 255);   // Blue
                    break;

                case "black":
                    return null;

                case "white":
                    clr = Color.FromRgb(255, 255, 255);   // White
                    break;

                case "yellow":
                    clr = Color.FromRgb(255, 255, 0);   // Yellow
                    break;

                case "cyan":
                case "aqua":
                    clr = Color.FromRgb(0, 255, 255);
                    break;

                case "magenta":
                case "fuchsia":
                    clr = Color.FromRgb(255, 0, 255);
                    break;

                case "silver":
                    clr = Color.FromRgb(192, 192, 192);
                    break;

                case "gray":
                case "grey":
                    clr = Color.FromRgb(128, 128, 128);
                    break;

                case "maroon":
                    clr = Color.FromRgb(128, 0, 0);
                    break;

                case "olive":
                    clr = Color.FromRgb(128, 128, 0);
                    break;

                case "purple":
                    clr = Color.FromRgb(128, 0, 128);
                    break;

                case "lime":
                    clr = Color.FromRgb(0, 255, 0);
                    break;

                case "navy":
                    clr = Color.FromRgb(0, 0, 128);
                    break;

                case "teal":
                    clr = Color.FromRgb(0, 128, 128);
                    break;

                case "orange":
                    clr = Color.FromRgb(255, 165, 0);
                    break;

                default:
                    clr = Color.FromRgb(0, 0, 0);
                    break;
            }
            return clr;
        }
        
        private Point2d GetTransformedPoint2d(Point pCoord, Point svgOrigin, double multiply)
        {
            // Maps an SVG point into drawing coordinates: point (105, 210) with origin (100, 200)
            // and multiplier 1000 gives (5000, 10000). GetTransformedPoint3d does the same with Z
            // fixed at 0. Both must stay in step so that polylines, lines, labels and block
            // insertions line up.
            return new Point2d((pCoord.X - svgOrigin.X) * multiply, (pCoord.Y - svgOrigin.Y) * multiply);
        }

        private Point3d GetTransformedPoint3d(Point pCoord, Point svgOrigin, double multiply)
        {
            return new Point3d((pCoord.X - svgOrigin.X) * multiply, (pCoord.Y - svgOrigin.Y) * multiply,0);
        }

        #endregion Helpers
        #region ShowMessages

        private async Task DeferredShowMessage(Document curDoc)
        {
            // Yields for a millisecond so the zoom-extents command is queued after the caller
            // returns. Any failure to send it is ignored.
            try
            {
                await Task.Delay(1);
                curDoc.SendStringToExecute("._zoom _e ", false, false, false);
            }
            catch (Exception)
            {
                // Do nothing here if failed
            }
        }

        public override void ShowMessage(Document targetDoc)
        {
            // Runs only after a Generate that parsed the SVG: queues a zoom command to the
            // document and prints the localized completion message.
            if (isGenerated)
            {
                targetDoc.SendStringToExecute("_zoom m ", true, false, false);
                targetDoc.Editor.WriteMessage($"\n{LocalizationManager.GetString("MsgCadastreDone")}\n");
            }
        }

        #endregion ShowMessages

        private AttachmentPoint GetAttachmentPoint(Label label)
        {
            // The lowercase anchor names are concatenated and matched as one string, so "end" with
            // "middle" gives MiddleRight and "start" with "hanging" gives TopLeft. Matching is
            // case-sensitive. Any other combination, including missing anchors, falls back to
            // BaseLeft, the default DBText alignment.
            var concatAnchor = label.HorizontalAnchor + label.VerticalAnchor;
            switch (concatAnchor)
            {
                case "startbaseline":
                    return AttachmentPoint.BaseLeft;
                case "middlebaseline":
                    return AttachmentPoint.BaseCenter;
                case "endbaseline":
                    return AttachmentPoint.BaseRight;
                case "startmiddle":
                    return AttachmentPoint.MiddleLeft;
                case "middlemiddle":
                    return AttachmentPoint.MiddleCenter;
                case "endmiddle":
                    return AttachmentPoint.MiddleRight;
                case "starthanging":
                    return AttachmentPoint.TopLeft;
                case "middlehanging":
                    return AttachmentPoint.TopCenter;
                case "endhanging":
                    return AttachmentPoint.TopRight;
                default:
                    return AttachmentPoint.BaseLeft;
            }
        }

        protected bool PlaceImage(SvgImage image, Group group, Point origin, double multiply, Document targetDoc)
        {
            // Copies the orthoimage beside the drawing and inserts it as a raster image in model
            // space in its own committed transaction. Returns false when the file cannot be copied
            // anywhere or the image cannot be loaded. A failed transformation is reported, but the
            // image is still inserted.
            string imageFileName = image.ImageFile;
            string imagePath = image.ImageFilePath;

            //  target image (_rimg.jpg)
            string dirName = System.IO.Path.GetDirectoryName(targetDoc.Name);
            string img = System.IO.Path.Combine(dirName, imageFileName);
            // The first choice is the drawing's folder with a relative source path, so the image
            // reference moves with the drawing.
            try
            {
                File.Copy(image.ImageFilePath, img, true);
                imagePath = ".\\" + imageFileName; // file copied to the target folder
            }
            catch
            {
                // use Documents as default directory for unsaved files
                string targetDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // If that copy fails, for example when the drawing has no folder yet, the file
                // goes to the user's Documents folder and is referenced by its absolute path.
                img = System.IO.Path.Combine(targetDir, imageFileName); //replace img path with new between for skipping process already image

                try
                {
                    File.Copy(image.ImageFilePath, img, true);
                    imagePath = img; // file copied to the target folder, use absolute path
                    targetDoc.Editor.WriteMessage($"\nWARNING: Orthoimage stored in temporary location as the drawing is not saved yet.\n→ {img}");
                }
                catch (Exception ex)
                {
                    // should not happen
                    Application.ShowAlertDialog($"Failure while copying orthoimage to {targetDir}:\n{ex.Message}");
                    return false;
                }
            }

            // Group translation and rotation
            Point groupTranslation = group.GetTranslation() ?? new Point(0,0);
            Point imageTranslation = image.GetTranslation() ?? new Point(0,0);
            Point resultTranslation = new Point(groupTranslation.X + imageTranslation.X, groupTranslation.Y + imageTranslation.Y);
            double rotation = group.GetRotation() + image.GetRotation();

            // Group scale
            Point groupScale = group.GetScale() ?? new Point(1,1);
            Point imgScale = image.GetScale() ?? new Point(1,1);
            double scaleX = groupScale.X * imgScale.X;
            double scaleY = groupScale.Y * imgScale.Y;

            Database db = targetDoc.Database;
            {
                // Start a transaction
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    RasterImageDef imgDef;
                    bool imgDefCreated = false;
                    ObjectId imgDefId;

                    // get reference to RasterImageDef managed object dictionary
                    ObjectId myImageDict = RasterImageDef.GetImageDictionary(db);
                    if (myImageDict.IsNull)
                    {
                        // create RasterImageDef dictionary if it doesnt already exist
                        myImageDict = RasterImageDef.CreateImageDictionary(db);
                    }

                    // Image definitions are keyed by file name in the drawing's image dictionary.
                    // A second image with the same file name reuses the existing definition and
                    // its source path.
                    DBDictionary imgDict = tr.GetObject(myImageDict, OpenMode.ForRead) as DBDictionary;
                    try
                    {
                        if (imgDict.Contains(imageFileName))
                        {
                            imgDefId = imgDict.GetAt(imageFileName);
                            imgDef = tr.GetObject(imgDefId, OpenMode.ForWrite) as RasterImageDef;
                        }
                        else
                        {
                            var def = new RasterImageDef();

                            // If the relative path is rejected, the full path of the copy is used.
                            try
                            {
                                def.SourceFileName = imagePath;
                            }
                            catch
                            {
                                def.SourceFileName = img;
                            }

                            try
                            {
                                // A definition that cannot load its file is disposed and never
                                // added to the dictionary. The return leaves the transaction
                                // uncommitted.
                                def.Load();
                            }
                            catch
                            {
                                def.Dispose();
                                return false;
                            }

                            //  add image to db's dictionary
                            imgDict.UpgradeOpen();
                            imgDefId = imgDict.SetAt(imageFileName, def);

                            //  add new object to the transaction
                            tr.AddNewlyCreatedDBObject(def, true);
                            imgDef = def;
                            imgDefCreated = true;
                        }

                        // get the blocktable and model space
                        using (BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)
                        {
                            using (BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord)
                            {
                                // create a new RasterImage object
                                using (RasterImage imgEntity = new RasterImage())
                                {
                                    imgEntity.ImageTransparency = true;
                                    imgEntity.ImageDefId = imgDefId;

                                    // get raster image width and height
                                    double width = imgEntity.ImageWidth;
                                    double height = imgEntity.ImageHeight;

                                    // direction of vector that define the columns of raster image data in the world coordinate that is x - axis
                                    Vector3d vecU = new Vector3d(width, 0, 0);

                                    // direction of vector that define the columns of raster image data in the world coordinate that is y - axis
                                    Vector3d vecV = new Vector3d(0, height * scaleY / scaleX, 0); // the scaling below is uniform (scaleX)
                                    // U spans the image width and V spans its height times
                                    // scaleY/scaleX, so the uniform scaling by scaleX below yields
                                    // width*scaleX by height*scaleY. For width 1000, height 500,
                                    // scaleX 0.5 and scaleY 1, V is 1000, and after scaling the
                                    // image is 500 by 500. The corner starts at the image's raw x
                                    // and y, which the following transforms also rotate, scale and
                                    // move.
                                    Point3d imgOrigin = new Point3d(image.X,image.Y,0);
                                    CoordinateSystem3d imgOrientation = new CoordinateSystem3d(imgOrigin,vecU,vecV);
                                    
                                    // rotation * scale

                                    imgEntity.Orientation = imgOrientation;
                                    
                                    try
                                    {
                                        // Order matters. The image is rotated about the world
                                        // origin by the negated combined angle, scaled about the
                                        // origin, and moved by the combined translation in drawing
                                        // units. Finally the mapped SVG origin is subtracted so
                                        // the image meets the vector geometry mapped by
                                        // GetTransformedPoint3d.
                                        imgEntity.TransformBy(
                                            Matrix3d.Rotation(-1*rotation, Vector3d.ZAxis, default(Point3d)));
                                        imgEntity.TransformBy(Matrix3d.Scaling(scaleX*multiply, default(Point3d)));
                                        imgEntity.TransformBy(
                                            Matrix3d.Displacement(new Vector3d(resultTranslation.X*multiply,resultTranslation.Y*multiply,0)));
                                        imgEntity.TransformBy(Matrix3d.Displacement(new Vector3d(-origin.X * multiply, -origin.Y* multiply, 0)));
                                    }
                                    catch (Exception e)
                                    {
                                        targetDoc.Editor.WriteMessage(LocalizationManager.GetString("ErrDuringGen") +
                                                                      ":\n" + e.Message + "\nStack:" + e.StackTrace + "\nToString:"+e.ToString()+"\n");
                                    }

                                    btr.AppendEntity(imgEntity);
                                    tr.AddNewlyCreatedDBObject(imgEntity, true);
                                    try
                                    {
                                        // Any failure to enable raster reactors is ignored.
                                        RasterImage.EnableReactors(true);
                                    }
                                    catch
                                    {
                                    }

                                    imgEntity.AssociateRasterDef(imgDef);
                                    // Only a definition created in this call is disposed here,
                                    // after association; a reused definition was obtained from the
                                    // transaction.
                                    if (imgDefCreated)
                                        imgDef.Dispose();
                                }
                            }
                        }
                    }
                    finally
                    {
                        imgDict?.Dispose();
                    }


                    // save the new object to the database
                    tr.Commit();
                }
            }


            return true;
        }

        private Point3d RotatePoint(Point3d point, Point3d center, double angle)
        {
            // Rotates point counterclockwise about center by angle in radians and keeps Z: (1, 0,
            // 5) rotated about the origin by π/2 becomes approximately (0, 1, 5).
            double cosAngle = Math.Cos(angle);
            double sinAngle = Math.Sin(angle);

            double translatedX = point.X - center.X;
            double translatedY = point.Y - center.Y;

            double rotatedX = center.X + (translatedX * cosAngle - translatedY * sinAngle);
            double rotatedY = center.Y + (translatedX * sinAngle + translatedY * cosAngle);

            return new Point3d(rotatedX, rotatedY,point.Z);
        }



    }
}
