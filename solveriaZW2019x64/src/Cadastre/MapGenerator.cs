using TalriTor.Common;
using MelroBex;
using TalriTor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.DatabaseServices.Filters;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using acad_bimtools.Common;
using acad_bimtools.Common.Generator;
using acad_bimtools.Cadastre.Objects;
using Group = acad_bimtools.Cadastre.Objects.Group;
using Line = ZwSoft.ZwCAD.DatabaseServices.Line;
using Circle = ZwSoft.ZwCAD.DatabaseServices.Circle;

namespace acad_bimtools.Cadastre
{
    /// <summary>
    /// This class is responsible for generating BIM/GIS Tools drawing by passing
    /// its objects to the needed generators. It abstract all generators and provide
    /// simple interface.
    /// </summary>
    public class MapGenerator : BaseGenerator
    {
        /// <summary>
        /// If set the value of variable is used instead of ExtractedFileArg
        /// </summary>
        public string SvgFromVfkFile { get; set; }

        /// <summary>
        /// Gates ShowMessage. It is cleared only when the SVG parses to null.
        /// </summary>
        private bool isGenerated = true;

        public MapGenerator(ExtractedFileArg fileArgs) : base(fileArgs)
        {
        }

        /// <summary>
        /// Stores value as one text entry under name in the entity's extension dictionary, creating
        /// the dictionary when absent. An existing entry is left unchanged, so the first value
        /// written wins.
        /// </summary>
        public void AddExtensionDict(Transaction tx, string name, ObjectId entId, string value)
        {
            DBObject dbObj = tx.GetObject(entId, OpenMode.ForRead);
            if (dbObj.ExtensionDictionary == ObjectId.Null)
            {
                // Creating the dictionary needs write access. The object is downgraded again so
                // the read below works as before.
                dbObj.UpgradeOpen();
                dbObj.CreateExtensionDictionary();
                dbObj.DowngradeOpen();
            }

            DBDictionary extensionDict = tx.GetObject(dbObj.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
            if (!extensionDict.Contains(name))
            {
                using (Xrecord xRec = new Xrecord())
                {
                    extensionDict.UpgradeOpen();
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        rb.Add(new TypedValue((int)DxfCode.Text, value));
                        xRec.Data = rb;
                        extensionDict.SetAt(name, xRec);
                        tx.AddNewlyCreatedDBObject(xRec, add: true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first value with the given DXF code from the named Xrecord. It returns null
        /// when the dictionary, the entry or the code is missing. It takes its own lock and
        /// transaction, which is never committed.
        /// </summary>
        public object GetExtensionDict(Document doc, string name, ObjectId entId, DxfCode dxfCode)
        {
            object val = null;
            using (doc.LockDocument())
            {
                using (Transaction tx = doc.Database.TransactionManager.StartTransaction())
                {
                    DBObject dbObj = tx.GetObject(entId, OpenMode.ForRead);
                    if (dbObj.ExtensionDictionary != ObjectId.Null)
                    {
                        DBDictionary extensionDict = tx.GetObject(dbObj.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;
                        if (extensionDict.Contains(name))
                        {
                            ObjectId refID = extensionDict.GetAt(name);
                            Xrecord xRecord = tx.GetObject(refID, OpenMode.ForRead) as Xrecord;
                            ResultBuffer resBuff = xRecord.Data;
                            foreach (TypedValue tv in resBuff)
                            {
                                if (tv.TypeCode == (int) dxfCode)
                                {
                                    val = tv.Value;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return val;
        }

        public override void Generate(Document targetDoc, ProgressForm pf = null,
            Point2D transformPoint = default(Point2D))
        {
            // Two passes are used. PreprocessGroup creates layers, text styles and images and
            // counts the elements. ProcessGroup then adds entities in one transaction and looks up
            // layers and styles in the dictionaries filled by the first pass.
            Properties.Settings settings = Properties.Settings.Default;
            //parse svg to get geometry
            if (SvgFromVfkFile != null)
            {
               fileArgs.DownloadFile = SvgFromVfkFile;
               
            }
            acad_bimtools.Cadastre.Objects.Svg svg =
                  XmlParser.DeserializeElement<Svg>(fileArgs.DownloadFile);
            if (svg == null)
            {
                isGenerated = false;
                return;
            }

            if (targetDoc != null)
            {
                // Units of 0 are treated as 1, so coordinates pass through unscaled.
                double multiply = svg.Units;

                if (multiply == 0)
                {
                    multiply =  1;
                } 
                Point svgOrigin = svg.GetOrigin();
                // The origin is shifted only when both coordinates differ from the negated
                // transform point. For example, origin (10,20) with transform (5,5) becomes
                // (5,15), which moves the output by +5 units before scaling.
                if (svgOrigin.X != -transformPoint.X && svgOrigin.Y != -transformPoint.Y)
                {
                    svgOrigin.X -= transformPoint.X;
                    svgOrigin.Y -= transformPoint.Y;
                }
                Dictionary<string, KeyValuePair<ObjectId,Color>> layerDefinitions = new Dictionary<string, KeyValuePair<ObjectId, Color>>();
                Dictionary<string, ObjectId> textStyleDefinitions = new Dictionary<string, ObjectId>();
                int elementCount = 0;
                foreach (Group group in svg.Groups)
                {
                    PreprocessGroup(group, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions, textStyleDefinitions, settings);
                }
                if (pf != null)
                {
                    // The maximum is the element count gathered in the first pass.
                    pf.SetMaximum(elementCount);
                    pf.Format =
                         LocalizationManager.GetString("GenProgress", '\n');
                }
                using (Transaction tx = targetDoc.Database.TransactionManager.StartTransaction())
                {
                    // Model space is opened for write once and shared by all groups. Any exception
                    // leaves the transaction uncommitted, discarding every entity from this pass.
                    using (BlockTable bt = tx.GetObject(targetDoc.Database.BlockTableId, OpenMode.ForRead, false) as BlockTable)
                    using (BlockTableRecord modelSpace =
                        tx.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord)
                    {
                        foreach (Group group in svg.Groups)
                        {
                            ProcessGroup(group, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions, textStyleDefinitions, settings, modelSpace, tx, bt, pf);
                        }

                        tx.Commit();
                    }
                }
            }

            isGenerated = true;
        }

        private void ProcessGroup(Group group, Point svgOrigin, double multiply, Document targetDoc, ref int elementCount, Dictionary<string, KeyValuePair<ObjectId,Color>> layerDefinitions,
            Dictionary<string, ObjectId> textStyleDefinitions, Properties.Settings settings, BlockTableRecord modelSpace,
            Transaction tx, BlockTable bt, ProgressForm pf)
        {
            // Entities on the two parcel layers get their source id stored as "parcel" extension
            // data, which BTPARCEL reads back.
            bool parcel = group.Layer == "BT_text_parcel" || group.Layer == "BT_hranice_parcel";
            ObjectId layerId = targetDoc.Database.Clayer;
            Color clr = null;
            if (!string.IsNullOrEmpty(group.Layer))
            {
                // The indexer throws for a name the first pass never registered. Inner groups that
                // had no layer receive their parent's layer just before recursion, and the
                // parent's name was registered.
                layerId = layerDefinitions[group.Layer].Key;
                clr = layerDefinitions[group.Layer].Value;
            }

            ObjectId textStyleId = ObjectId.Null;
            if (!string.IsNullOrEmpty(group.TextStyle))
            {
                // Keyed by the bare style name, without the "_mm" or "_m" suffix used when the
                // style was created.
                textStyleId = textStyleDefinitions[group.TextStyle];
            }

            foreach (Group innerGroup in group.Groups)
            {
                if (innerGroup.Layer == null)
                {
                    innerGroup.Layer = group.Layer;
                }

                ProcessGroup(innerGroup, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions, textStyleDefinitions, settings, modelSpace, tx, bt, pf);
            }
            foreach (acad_bimtools.Cadastre.Objects.Path path in group.Paths)
            {
                // A path without subpaths is counted but draws nothing here. Symbol paths below
                // fall back to the whole path instead.
                List<Path> subPathObj = path.GetSubPaths().ToList();
                if (subPathObj.Count > 0)
                {
                    foreach (var subPath in subPathObj)
                    {
                        CreateAndAddPolyline(group, subPath, clr, svgOrigin, multiply, layerId, modelSpace, tx, targetDoc, parcel);
                    }
                }

                pf?.Increment(1);
            }

            foreach (acad_bimtools.Cadastre.Objects.Line line in group.Lines)
            {
                using (var ln = GetLine(line, svgOrigin, multiply, layerId))
                {
                    modelSpace.AppendEntity(ln);
                    tx.AddNewlyCreatedDBObject(ln, true);
                }
            }

            try
            {
                foreach (acad_bimtools.Cadastre.Objects.Label label in group.Labels)
                {
                    if (!string.IsNullOrEmpty(label.Text))
                    {
                        Database db = targetDoc.Database;
                        using (DBText text = new DBText())
                        {
                            text.SetDatabaseDefaults(db);
                            text.TextString = label.Text;
                            if (textStyleId != ObjectId.Null)
                            {
                                text.TextStyleId = textStyleId;
                            }

                            // Text height scales like the coordinates; for example, font size 2.5
                            // with multiply 1000 gives 2500.
                            text.Height = label.FontSize * multiply;
                            text.WidthFactor = settings.WidthFactor;
                            text.LayerId = layerId;
                            text.Position = new Point3d((label.X - svgOrigin.X) * multiply,
                                (label.Y - svgOrigin.Y) * multiply, 0);
                            text.Justify = GetAttachmentPoint(label);
                            // AlignmentPoint is only meaningful for non-default justification.
                            // Base-left text uses Position alone.
                            if (!text.IsDefaultAlignment)
                            {
                                text.AlignmentPoint =
                                    new Point3d((label.X - svgOrigin.X) * multiply,
                                        (label.Y - svgOrigin.Y) * multiply, 0);
                            }

                            text.Rotation = label.GetRotation();
                            // Recomputes the geometry from the justification and points, which
                            // needs the database.
                            text.AdjustAlignment(db);
                            var objId = modelSpace.AppendEntity(text);
                            tx.AddNewlyCreatedDBObject(text, true);
                            if (parcel && label.Id != null)
                            {
                                AddExtensionDict(tx, "parcel", objId, label.Id);
                            }

                            pf?.Increment(1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                // Rethrowing with throw keeps the stack trace. The caller's transaction is then
                // never committed.
                throw;
            }
              

            /* symbols in SVG are usually points/arrows/..., so we use them to create blocks. */
            Point symPoint = new Point() {X = 0, Y = 0};
            // Symbol geometry is built with zero offset and scale 1. Placement and scaling come
            // from the BlockReference below.
            double symScale = 1;
           
            foreach (acad_bimtools.Cadastre.Objects.Symbol symbol in group.Symbols)
            {
                ObjectId symbolId = ObjectId.Null;
                // A block with this name is reused as it stands, including one that already
                // existed in the drawing.
                if (bt.Has(symbol.Id))
                {
                    symbolId = bt[symbol.Id];
                }
                else
                {
                    using (BlockTableRecord btr = new BlockTableRecord())
                    {
                        btr.Name = symbol.Id;
                        btr.Comments = symbol.Description;
                        btr.Units = UnitsValue.Undefined;
                        // The block table is upgraded only when a new block has to be added.
                        bt.UpgradeOpen();
                        bt.Add(btr);
                        tx.AddNewlyCreatedDBObject(btr, true);

                        if (symbol.Paths != null)
                        {
                            foreach (acad_bimtools.Cadastre.Objects.Path path in symbol.Paths)
                            {
                                List<Path> subPathObj = path.GetSubPaths().ToList();
                                if (subPathObj.Count > 0)
                                {
                                    foreach (var subPath in subPathObj)
                                    {
                                        // Called without hasParcelId, so block contents never
                                        // carry parcel data.
                                        CreateAndAddPolyline(group, subPath, clr, symPoint, symScale, layerId, btr, tx,
                                            targetDoc);
                                    }
                                }
                                else
                                {
                                    CreateAndAddPolyline(group, path, clr, symPoint, symScale, layerId, btr, tx,
                                        targetDoc);
                                }
                            }
                        }

                        if (symbol.Circles != null)
                        {
                            foreach (acad_bimtools.Cadastre.Objects.Circle circle in symbol.Circles)
                            {
                                using (var cir = GetCircle(circle, symPoint, symScale, layerId))
                                {
                                    btr.AppendEntity(cir);
                                    tx.AddNewlyCreatedDBObject(cir, true);
                                }
                            }
                        }

                        if (symbol.Lines != null)
                        {
                            foreach (acad_bimtools.Cadastre.Objects.Line line in symbol.Lines)
                            {
                                using (var ln = GetLine(line, symPoint, symScale, layerId))
                                {
                                    btr.AppendEntity(ln);
                                    tx.AddNewlyCreatedDBObject(ln, true);
                                }
                            }
                        }
                    }
                }

                pf?.Increment(1);
            }

            // In symbols, instead of drawing them all again(path for every object), 
            // those can reference blocks.
            foreach (Use use in group.Uses)
            {
                // Uses that refer to a block not in the table are skipped.
                if (bt.Has(use.GetSymbolId()))
                {
                    using (BlockReference br = new BlockReference(
                               GetTransformedPoint3d(use.GetPosition(), svgOrigin, multiply),
                               bt[use.GetSymbolId()]))
                    {
                        br.LayerId = layerId;
                        br.Rotation = use.GetRotation();
                        // Only X and Y are scaled.
                        br.ScaleFactors = new Scale3d(multiply, multiply, 1.0);
                        modelSpace.AppendEntity(br);
                        tx.AddNewlyCreatedDBObject(br, true);
                    }
                }
                else
                {
                    // A failed parse leaves id at 0, which is reported. Ids 1001 to 1015 are
                    // skipped without a message.
                    int.TryParse(use.GetSymbolId().Replace("BT_symbol_", ""), out var id);
                    if (id < 1001 || id > 1015)
                    {
                        targetDoc.Editor.WriteMessage($"\nMissingSymbol:{use.GetSymbolId()}");
                    }
                }

                pf?.Increment(1);
            }
        }

        /// <summary>
        /// Recurses into child groups before handling this group. Images are placed here, each in
        /// its own committed transaction, so they stay even if the later entity pass fails.
        /// </summary>
        private void PreprocessGroup(Group group, Point svgOrigin, double multiply, Document targetDoc, ref int elementCount, Dictionary<string, KeyValuePair<ObjectId, Color>> layerDefinitions,
            Dictionary<string, ObjectId> textStyleDefinitions, Properties.Settings settings)
        {
            foreach (Group innerGroup in group.Groups)
            {
                PreprocessGroup(innerGroup, svgOrigin, multiply, targetDoc, ref elementCount, layerDefinitions, textStyleDefinitions, settings);
            }

            if (group.Images.Count > 0)
            {
                foreach (SvgImage image in group.Images)
                {
                    if (image.ImageFilePathExists)
                    {
                        if (!PlaceImage(image, group, svgOrigin, multiply, targetDoc))
                        {
                          Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nCannot insert orthomap image!");
                        }
                    }
                }
            }

            // Counts every path, label, symbol, use and line, including labels with empty text.
            elementCount += group.Paths.Count();
            elementCount += group.Labels.Count();
            elementCount += group.Symbols.Count();
            elementCount += group.Uses.Count();
            elementCount += group.Lines.Count();

            /* find out what layer the Path belongs to */
            ObjectId layerId = ObjectId.Null;
            // A group needs both a layer and a colour to get its own layer. Otherwise the current
            // layer is used and is recorded with a null colour.
            Color clr = null;

            if (!string.IsNullOrEmpty(group.Layer) && !string.IsNullOrEmpty(group.Color))
            {
                // Colour is "r,g,b", such as "255,0,0". Each part must fit a byte or
                // Convert.ToByte throws.
                string[] rgb = group.Color.Split(',');
                clr = Color.FromRgb(Convert.ToByte(rgb[0]), Convert.ToByte(rgb[1]),
                    Convert.ToByte(rgb[2]));

                layerId = CreateLayer(targetDoc, group.Layer, clr, (LineWeight) group.LineWeight);
            }
            else
            {
                layerId = targetDoc.Database.Clayer;
            }
            if (!string.IsNullOrEmpty(group.Layer))
            {
                // Only the first group's layer id and colour are recorded for a given name.
                if (!layerDefinitions.ContainsKey(group.Layer))
                {
                    layerDefinitions.Add(group.Layer, new KeyValuePair<ObjectId, Color>(layerId, clr));
                }
            }
            ObjectId textStyleId = ObjectId.Null;
            if (!string.IsNullOrEmpty(group.TextStyle))
            {
                string txtStyle = group.TextStyle;
                // Scale factors 1000 and 1 get separate style names. A style found by name is
                // returned with its old height, so this suffix keeps the two heights apart. Other
                // factors use the bare name.
                if (multiply == 1000.0)
                {
                    txtStyle = group.TextStyle + "_mm";
                }
                if (multiply == 1.0)
                {
                    txtStyle = group.TextStyle + "_m";
                }

                // Height is FontSize times multiply. The width factor is passed as the style's X
                // scale.
                textStyleId = styleManager.CreateTextStyle(targetDoc, txtStyle, group.FontSize * multiply,
                    settings.Font, group.IsBold, group.IsItalic,
                    settings.WidthFactor, 0);
            }

            if (!string.IsNullOrEmpty(group.TextStyle) && !textStyleDefinitions.ContainsKey(group.TextStyle))
            {
                textStyleDefinitions.Add(group.TextStyle, textStyleId);
            }
        }

        /// <summary>
        /// Points must match exactly and in the same order. Sequences of different length are never
        /// the same.
        /// </summary>
        private bool AreSame(IEnumerable<Point> pointsSubpath, IEnumerable<Point> points)
        {
            Point[] firstPoint = pointsSubpath.ToArray();
            Point[] secondPoint = points.ToArray();
            if (firstPoint.Length == secondPoint.Length)
            {
                for (int q = 0; q < firstPoint.Length; q++)
                {
                    if (firstPoint[q].X != secondPoint[q].X || firstPoint[q].Y != secondPoint[q].Y)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends to whichever record is passed, either model space or a block definition.
        /// </summary>
        private void CreateAndAddPolyline(Group group, Path path, Color clr, Point svgOrigin,
            double multiply, ObjectId layerId, BlockTableRecord modelSpace, Transaction tx, Document targetDoc,
            bool hasParcelId = false)
        {
            using (Polyline pl = new Polyline())
            {
                pl.LayerId = layerId;
                int cnt = 0;
                foreach (acad_bimtools.Cadastre.Objects.PathSegment pathSegment in path.GetSegments())
                {
                    Point2d ptTr = GetTransformedPoint2d(pathSegment.Coords, svgOrigin, multiply);
                    pl.AddVertexAt(cnt, ptTr, 0, 0, 0);
                    if (pathSegment.IsArc && pathSegment.ArcParams != null)
                    {
                        if (cnt > 0)
                        {
                            // A bulge belongs to the vertex where its segment starts, so it goes
                            // on the previous vertex. An arc flag on the first segment has no
                            // previous vertex and is dropped.
                            pl.SetBulgeAt(cnt - 1, pathSegment.ArcParams.Bulge);
                        }
                    }

                    cnt++;
                }

                pl.Closed = path.Closed;


                ObjectId objId = modelSpace.AppendEntity(pl);
                tx.AddNewlyCreatedDBObject(pl, true);
                if (hasParcelId && path.Id != null)
                {
                    AddExtensionDict(tx, "parcel", objId, path.Id);
                }
            }
        }

        private Circle GetCircle(acad_bimtools.Cadastre.Objects.Circle circle, Point svgOrigin,
            double multiply, ObjectId layerId)
        {
            // Only the centre is transformed; the radius is taken unscaled.
            Circle outCircle = new Circle()
            {
                Center = GetTransformedPoint3d(circle.GetCenter(), svgOrigin, multiply), Radius = circle.R,
                Normal = new Vector3d(0, 0, 1)
            };
            outCircle.LayerId = layerId;
            return outCircle;
        }

        private Line GetLine(acad_bimtools.Cadastre.Objects.Line line, Point svgOrigin, double multiply,
            ObjectId layerId)
        {
            Line outLine = new Line();
            outLine.StartPoint = GetTransformedPoint3d(line.GetPoint1(), svgOrigin, multiply);
            outLine.EndPoint = GetTransformedPoint3d(line.GetPoint2(), svgOrigin, multiply);

            outLine.LayerId = layerId;

            return outLine;
        }

        /// <summary>
        /// Handles a style string such as "fill:none;stroke:#C908B2", which gives RGB (201, 8,
        /// 178). The first attribute whose text contains "stroke" decides the colour.
        /// </summary>
        private Color GetColorFromStyle(string style)
        {
            try
            {
                string[] styleParams = style.Split(';');
                foreach (string attribute in styleParams)
                {
                    if (attribute.IndexOf("stroke", StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        string sColor = attribute.Split(':')[1].Trim();
                        if (sColor.StartsWith("#")) // e.g. #C908B2
                        {
                            int red = int.Parse(sColor.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                            int green = int.Parse(sColor.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                            int blue = int.Parse(sColor.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                            // Pure black returns null, which leaves the colour unset.
                            if (red == 0 && green == 0 && blue == 0)
                            {
                                return null; /* default zwcad color */
                            }
                            return Color.FromRgb((byte) red, (byte) green, (byte) blue);
                        }
                        else
                        {
                            return NamedColorToColor(sColor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }


            return null;
        }

        /// <summary>
        /// "black" returns null like #000000, but an unknown name yields an explicit RGB black.
        /// </summary>
        private Color NamedColorToColor(string colorName)
        {
            Color result = new Color();

            switch (colorName.ToLower())
            {
                case "red":
                    result = Color.FromRgb(255, 0, 0);
                    break;
                case "green":
                    result = Color.FromRgb(0, 128, 0);
                    break;
                case "blue":
                    result = Color.FromRgb(0, 0, 255);
                    break;
                case "black":
                    return null;
                case "white":
                    result = Color.FromRgb(255, 255, 255);
                    break;
                case "yellow":
                    result = Color.FromRgb(255, 255, 0);
                    break;
                case "cyan":
                case "aqua":
                    result = Color.FromRgb(0, 255, 255);
                    break;
                case "magenta":
                case "fuchsia":
                    result = Color.FromRgb(255, 0, 255);
                    break;
                case "silver":
                    result = Color.FromRgb(192, 192, 192);
                    break;
                case "gray":
                case "grey":
                    result = Color.FromRgb(128, 128, 128);
                    break;
                case "maroon":
                    result = Color.FromRgb(128, 0, 0);
                    break;
                case "olive":
                    result = Color.FromRgb(128, 128, 0);
                    break;
                case "purple":
                    result = Color.FromRgb(128, 0, 128);
                    break;
                case "lime":
                    result = Color.FromRgb(0, 255, 0);
                    break;
                case "navy":
                    result = Color.FromRgb(0, 0, 128);
                    break;
                case "teal":
                    result = Color.FromRgb(0, 128, 128);
                    break;
                case "orange":
                    result = Color.FromRgb(255, 165, 0);
                    break;
                default:
                    result = Color.FromRgb(0, 0, 0);
                    break;
            }

            return result;
        }

        private Point2d GetTransformedPoint2d(Point pCoord, Point svgOrigin, double multiply)
        {
            // For example, point (110,205) with origin (100,200) and multiply 1000 gives
            // (10000,5000).
            return new Point2d((pCoord.X - svgOrigin.X) * multiply, (pCoord.Y - svgOrigin.Y) * multiply);
        }

        private Point3d GetTransformedPoint3d(Point pCoord, Point svgOrigin, double multiply)
        {
            return new Point3d((pCoord.X - svgOrigin.X) * multiply, (pCoord.Y - svgOrigin.Y) * multiply, 0);
        }

        private async System.Threading.Tasks.Task DeferredShowMessage(Document curDoc)
        {
            try
            {
                await System.Threading.Tasks.Task.Delay(1);
                curDoc.SendStringToExecute("._zoom _e ",
                    false, false, false);
            }
            catch (Exception)
            {
            }
        }

        public override void ShowMessage(Document targetDoc)
        {
            if (isGenerated)
            {
               // The zoom is queued and runs after the current command. The message is written
               // immediately.
               targetDoc.SendStringToExecute("_zoom m ",
                   true, false, false);
                targetDoc.Editor.WriteMessage("\n" +
                                                   LocalizationManager.GetString("MsgCadastreDone",
                                                       '\n') + "\n");


            }
        }

        private AttachmentPoint GetAttachmentPoint(Label label)
        {
            AttachmentPoint ap;
            // Horizontal then vertical anchor, so "middle" + "hanging" gives TopCenter. Null or
            // unknown combinations fall back to BaseLeft.
            switch (label.HorizontalAnchor + label.VerticalAnchor)
            {
                case "startbaseline":
                    ap = AttachmentPoint.BaseLeft;
                    break;
                case "middlebaseline":
                    ap = AttachmentPoint.BaseCenter;
                    break;
                case "endbaseline":
                    ap = AttachmentPoint.BaseRight;
                    break;
                case "startmiddle":
                    ap = AttachmentPoint.MiddleLeft;
                    break;
                case "middlemiddle":
                    ap = AttachmentPoint.MiddleCenter;
                    break;
                case "endmiddle":
                    ap = AttachmentPoint.MiddleRight;
                    break;
                case "starthanging":
                    ap = AttachmentPoint.TopLeft;
                    break;
                case "middlehanging":
                    ap = AttachmentPoint.TopCenter;
                    break;
                case "endhanging":
                    ap = AttachmentPoint.TopRight;
                    break;
                default:
                    ap = AttachmentPoint.BaseLeft;
                    break;
            }

            return ap;
        }
        
        /// <summary>
        /// Place a raster image within the target drawing matching the source CAD file (not the downloaded SVG!!)
        /// </summary>
        /// <param name="image"></param>
        /// <param name="multiply"></param>
        /// <param name="targetDoc"></param>
        protected bool PlaceImage(SvgImage image, Group group, Point origin, double multiply, Document targetDoc)
        {
            // copy the image to the drawing folder, so its relative to the drawing file
            string imgFile = image.ImageFile;
            // When the copy into the drawing folder succeeds, this is replaced by a relative path
            // so the image moves with the drawing folder.
            string imgFilePath = image.ImageFilePath;
            string drawingFolder = System.IO.Path.GetDirectoryName(targetDoc.Name);
            string newFilePath = System.IO.Path.Combine(drawingFolder, imgFile);
            // Rejects an image name that would resolve outside the target folder, for example one
            // containing "..".
            if (!IsInsideFolder(drawingFolder, newFilePath))
            {
                return false;
            }

            try
            {
                System.IO.File.Copy(image.ImageFilePath, newFilePath, true);
                imgFilePath = @".\" + imgFile;
            }
            catch
            {
                // Fallback target is the user's documents folder, referenced by absolute path,
                // with a warning.
                string savedFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                String destFilePath = System.IO.Path.Combine(savedFolder, imgFile);
                newFilePath = System.IO.Path.Combine(savedFolder, imgFile);
                if (!IsInsideFolder(savedFolder, newFilePath))
                {
                    return false;
                }
                try
                {
                    System.IO.File.Copy(image.ImageFilePath, newFilePath, true);
                    imgFilePath = newFilePath;
                    targetDoc.Editor.WriteMessage("\nWARNING: Orthoimage stored in temporary location as the drawing is not saved yet.\n→ " + newFilePath);
                    
                }
                catch (Exception e)
                {
                    Application.ShowAlertDialog("Failure while copying orthoimage to " + savedFolder + ":\n" + e.Message);
                    return false;
                }
            }

            // Group and image transforms combine by adding translation and rotation and by
            // multiplying scale. For example, group scale (2,2) and image scale (0.5,1) give
            // (1,2).
            Point groupTranslation = group.GetTranslation() ?? new Point(0,0);
            Point imageTranslation = image.GetTranslation() ?? new Point(0,0);
            
            Point resultTranslation = new Point(groupTranslation.X + imageTranslation.X, groupTranslation.Y + imageTranslation.Y);
            
            double rot = group.GetRotation() + image.GetRotation();
            
            Point groupScale =group.GetScale() ?? new Point(1,1);
            Point imageScale = image.GetScale() ?? new Point(1,1);
            
            double sclX = groupScale.X * imageScale.X;
            double sclY = groupScale.Y * imageScale.Y;
            
            // Get the target drawing's database
            Database acCurDb = targetDoc.Database;
            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Get the dictionary containing the images
                ObjectId imageDictId = RasterImageDef.GetImageDictionary(acCurDb);
                // Creates the image dictionary on first use.
                if (imageDictId.IsNull)
                {
                    imageDictId = RasterImageDef.CreateImageDictionary(acCurDb);
                }
                using (DBDictionary imageDict = (DBDictionary)acTrans.GetObject(imageDictId, OpenMode.ForRead))
                {
                    // Check to see if the raster def already exists
                    ObjectId rdefId;
                    RasterImageDef rdef;
                    bool tempDef = false;
                    // An existing definition with this file name is reused. The file behind it was
                    // already overwritten by the copy above.
                    if (imageDict.Contains(imgFile))
                    {
                        rdefId = imageDict.GetAt(imgFile);
                        rdef = acTrans.GetObject(rdefId, OpenMode.ForWrite) as RasterImageDef;
                    }
                    else
                    {
                        RasterImageDef acRasterDef = new RasterImageDef();
                        try
                        {
                            // If the relative path is rejected, the full copied path is used.
                            acRasterDef.SourceFileName = imgFilePath;
                        }
                        catch
                        {
                            acRasterDef.SourceFileName = newFilePath;
                        }
                        try
                        {
                            // On load failure, the definition is disposed before it is added to
                            // the database, and the transaction ends uncommitted.
                            acRasterDef.Load();
                        }
                        catch
                        {
                            acRasterDef.Dispose();
                            return false;
                        }
                        imageDict.UpgradeOpen();
                        rdefId = imageDict.SetAt(imgFile, acRasterDef);
                        acTrans.AddNewlyCreatedDBObject(acRasterDef, true);
                        rdef = acRasterDef;
                        tempDef = true;
                    }

                    // Open the BlockTable
                    using (BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                    OpenMode.ForRead) as BlockTable)
                    {

                        // Open the Block table record Model space for write
                        using (BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                        OpenMode.ForWrite) as BlockTableRecord)
                        {
                            using (RasterImage acRaster = new RasterImage())
                            {
                                acRaster.ImageTransparency = true;
                                acRaster.ImageDefId = rdefId;

                                // Obtain the size of the raster image in DrawingUnits (instead of Pixels), 
                                double dXSizeInDrawingUnits = acRaster.ImageWidth;
                                double dYSizeInDrawingUnits = acRaster.ImageHeight;
                                Vector3d ptXAxisOrient = new Vector3d(dXSizeInDrawingUnits, 0, 0);
                                // Y is pre-scaled by sclY/sclX because the later scaling is
                                // uniform by sclX. For example, sclX 2 and sclY 3 give 1.5 here,
                                // which becomes 3 after scaling.
                                Vector3d ptYAxisOrient = new Vector3d(0, dYSizeInDrawingUnits * sclY / sclX, 0); // the scaling below is uniform (sclX)

                                Point3d insertPoint = new Point3d(image.X, image.Y, 0);

                                CoordinateSystem3d coordSystem = new CoordinateSystem3d(insertPoint, ptXAxisOrient,
                                    ptYAxisOrient);
                                acRaster.Orientation = coordSystem;

                                try
                                {
                                    // Order matters: rotate by the negated angle about the world
                                    // origin, scale, apply the combined translation, then subtract
                                    // the origin, all multiplied into drawing units.
                                    acRaster.TransformBy(Matrix3d.Rotation(-rot, Vector3d.ZAxis, new Point3d()));
                                    acRaster.TransformBy(Matrix3d.Scaling(sclX * multiply, new Point3d()));
                                    acRaster.TransformBy(Matrix3d.Displacement(new Vector3d(resultTranslation.X * multiply,  resultTranslation.Y  * multiply, 0)));
                                    acRaster.TransformBy(Matrix3d.Displacement(new Vector3d(-1.0 * origin.X * multiply, -1.0 * origin.Y * multiply, 0)));

                                }
                                catch (Exception ex)
                                {
                                    // A transform failure is only reported, and the image is still
                                    // added.
                                    targetDoc.Editor.WriteMessage(LocalizationManager.GetString("ErrDuringGen", '\n') + ":\n" + ex.Message + "\nStack:" + ex.StackTrace + "\nToString:" + ex.ToString() + "\n");
                                }
                                acBlkTblRec.AppendEntity(acRaster);
                                acTrans.AddNewlyCreatedDBObject(acRaster, true);
                                try
                                {
                                    RasterImage.EnableReactors(true);
                                }
                                catch
                                {
                                }
                                // Associates the definition only after the image has been added to
                                // the database and reactors have been enabled.
                                acRaster.AssociateRasterDef(rdef);
                                // a raster definition created here is temporary and must be disposed,
                                // or the file will not be released
                                if (tempDef)
                                {
                                    rdef.Dispose();
                                }

                                // image size and offset in drawing units after scaling
                                double width = dXSizeInDrawingUnits * sclX * multiply;
                                double height = -dYSizeInDrawingUnits * sclY * multiply;
                                double offsetX = width / 2;
                                double offsetY = height / 2;

                                Point3d newInsertPoint = new Point3d(resultTranslation.X - origin.X, resultTranslation.Y - origin.Y, 0);
                                Point3d rotatedPoint = new Point3d(newInsertPoint.X - offsetX, newInsertPoint.Y - offsetY, newInsertPoint.Z);
                                
                                Point3d rotCenter = insertPoint;
                                var rp1 = RotatePoint(rotatedPoint, rotCenter, -rot);
                                var rp2 = RotatePoint(rotatedPoint, rotCenter, rot);

                            }
                        }
                    }
                }

                // Save the new object to the database
                acTrans.Commit();
            }

            return true;
        }

        /// <summary>
        /// The folder gets a trailing separator, so "C:\a" does not accept "C:\ab\x". The
        /// comparison ignores case. An empty folder means the current directory, and any path error
        /// returns false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            try
            {
                string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                    + System.IO.Path.DirectorySeparatorChar;
                string fullPath = System.IO.Path.GetFullPath(filePath);
                return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counterclockwise rotation about center for a positive angle. For example, (1,0) about
        /// the origin by π/2 gives (0,1).
        /// </summary>
        private Point3d RotatePoint(Point3d point, Point3d center, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);

            double x = point.X - center.X;
            double y = point.Y - center.Y;

            double rotatedX = center.X + (x * cos - y * sin);
            double rotatedY = center.Y + (x * sin + y * cos);

            return new Point3d(rotatedX, rotatedY, point.Z);
        }
    }
}
