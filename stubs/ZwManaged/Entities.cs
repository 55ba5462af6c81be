// Stands in for ZWCAD's .NET API (ZwManaged.dll), namespace ZwSoft.ZwCAD.DatabaseServices:
// the entities (lines, circles, polylines with bulges, texts, attributes, block references,
// hatches, raster images, tables) with their geometry: transformation, area and extents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using Exception = ZwSoft.ZwCAD.Runtime.Exception;

namespace ZwSoft.ZwCAD.DatabaseServices
{
	public enum AttachmentPoint
	{
		TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
		BaseLeft = 10, BaseCenter = 11, BaseRight = 12
	}

	public enum HatchPatternType { PreDefined = 1, CustomDefined = 2 }

	[Flags]
	public enum HatchLoopTypes { Default = 0 }

	public enum CellAlignment { TopLeft = 1, MiddleLeft = 4, MiddleCenter = 5 }

	public enum UpdateDirection { SourceToData = 1 }

	public enum UpdateOption { ForceFullSourceUpdate = 0x10000 }

	[Serializable]
	public struct Extents3d
	{
		public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
		public Point3d MinPoint { get; private set; }
		public Point3d MaxPoint { get; private set; }

		internal static Extents3d Of(IEnumerable<Point3d> points)
		{
			var list = points.ToList();
			if (list.Count == 0)
				throw new Exception(ErrorStatus.InvalidExtents);
			return new Extents3d(new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
				new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
		}

		internal IEnumerable<Point3d> Corners()
		{
			foreach (double x in new[] { MinPoint.X, MaxPoint.X })
				foreach (double y in new[] { MinPoint.Y, MaxPoint.Y })
					foreach (double z in new[] { MinPoint.Z, MaxPoint.Z })
						yield return new Point3d(x, y, z);
		}

		public override string ToString() => "(" + MinPoint + ")-(" + MaxPoint + ")";
	}

	[Serializable]
	public abstract class Entity : DBObject
	{
		public ObjectId LayerId { get; set; }
		public Color Color { get; set; } = new Color();
		public bool Visible { get; set; } = true;

		public string Layer
		{
			get => (LayerId.Target as LayerTableRecord)?.Name ?? "";
			set => LayerId = ((LayerTable)db.LayerTableId.Target)[value];
		}

		public int ColorIndex
		{
			get => Color.ColorIndex;
			set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value);
		}

		public virtual void SetDatabaseDefaults(Database database) => LayerId = database.Clayer;

		/// <summary>An entity added without a layer (or text style) gets the drawing's current one.</summary>
		internal virtual void OnAdded(Database database)
		{
			if (LayerId.IsNull)
				LayerId = database.Clayer;
		}

		/// <summary>
		/// This does nothing here, so the entity gets no annotation scale; in ZWCAD it adds the
		/// scale context to an annotative entity.
		/// </summary>
		public void AddContext(ObjectContext context) { }

		public virtual void TransformBy(Matrix3d transform) => throw new Exception(ErrorStatus.NotApplicable);

		public virtual Extents3d GeometricExtents => throw new Exception(ErrorStatus.InvalidExtents);

		/// <summary>Rotation angle (about Z) that the transform gives to the X axis.</summary>
		internal static double AngleOf(Matrix3d m)
		{
			var x = Vector3d.XAxis.TransformBy(m);
			return Math.Atan2(x.Y, x.X);
		}
	}

	[Serializable]
	public abstract class Curve : Entity
	{
	}

	[Serializable]
	public class Line : Curve
	{
		public Line() { }
		public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
		public Point3d StartPoint { get; set; }
		public Point3d EndPoint { get; set; }
		public double Length => StartPoint.DistanceTo(EndPoint);
		public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
		public override Extents3d GeometricExtents => Extents3d.Of(new[] { StartPoint, EndPoint });
	}

	[Serializable]
	public class Circle : Curve
	{
		public Circle() { }
		public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
		public Point3d Center { get; set; }
		public Vector3d Normal { get; set; } = Vector3d.ZAxis;
		public double Radius { get; set; }
		public double Area => Math.PI * Radius * Radius;
		/// <summary>
		/// Normal is left as it is, and Radius is scaled by the single GetScale factor, so the
		/// circle is treated as lying in the XY plane.
		/// </summary>
		public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); Radius *= m.GetScale(); }
		/// <summary>
		/// This box assumes the circle lies in the XY plane whatever its Normal is; ZWCAD computes
		/// the extents of the circle in its own plane.
		/// </summary>
		public override Extents3d GeometricExtents =>
			new Extents3d(Center - new Vector3d(Radius, Radius, 0), Center + new Vector3d(Radius, Radius, 0));
	}

	[Serializable]
	struct PolyVertex
	{
		public Point2d Point;
		public double Bulge, StartWidth, EndWidth;

		/// <summary>Signed area of a closed outline of straight and arc segments (positive counter-clockwise).</summary>
		internal static double SignedArea(List<PolyVertex> v)
		{
			double a = 0;
			for (int i = 0; i < v.Count; i++)
			{
				Point2d p = v[i].Point, q = v[(i + 1) % v.Count].Point;
				a += (p.X * q.Y - q.X * p.Y) / 2;
				double b = v[i].Bulge;
				if (b != 0)
				{
					double theta = 4 * Math.Atan(Math.Abs(b)), r = p.GetDistanceTo(q) / (2 * Math.Sin(theta / 2));
					a += Math.Sign(b) * r * r / 2 * (theta - Math.Sin(theta));
				}
			}
			return a;
		}

		/// <summary>Segment i as (start, end, bulge); arcs add their points that stick out.</summary>
		internal static IEnumerable<Point2d> OutlinePoints(List<PolyVertex> v, bool closed)
		{
			for (int i = 0; i < v.Count; i++)
			{
				yield return v[i].Point;
				if (v[i].Bulge == 0 || (!closed && i == v.Count - 1))
					continue;
				Point2d p = v[i].Point, q = v[(i + 1) % v.Count].Point;
				double b = v[i].Bulge, c = p.GetDistanceTo(q);
				if (c == 0)
					continue;
				double theta = 4 * Math.Atan(b), r = c * (1 + b * b) / (4 * Math.Abs(b)), h = c * (1 - b * b) / (4 * b);
				var center = new Point2d((p.X + q.X) / 2 - (q.Y - p.Y) / c * h, (p.Y + q.Y) / 2 + (q.X - p.X) / c * h);
				double start = Math.Atan2(p.Y - center.Y, p.X - center.X);
				for (int k = 0; k < 4; k++)
				{
					double alpha = k * Math.PI / 2;
					double t = theta > 0 ? Mod(alpha - start) : Mod(start - alpha);
					if (t <= Math.Abs(theta))
						yield return new Point2d(center.X + r * Math.Cos(alpha), center.Y + r * Math.Sin(alpha));
				}
			}
		}

		static double Mod(double a) => ((a % (2 * Math.PI)) + 2 * Math.PI) % (2 * Math.PI);

		internal static List<PolyVertex> Transform(List<PolyVertex> v, Matrix3d m, double elevation, out double newElevation)
		{
			Vector3d xAxis = Vector3d.XAxis.TransformBy(m), yAxis = Vector3d.YAxis.TransformBy(m);
			bool mirror = xAxis.X * yAxis.Y - xAxis.Y * yAxis.X < 0;
			double s = m.GetScale();
			newElevation = new Point3d(0, 0, elevation).TransformBy(m).Z;
			return v.Select(x =>
			{
				var p = new Point3d(x.Point.X, x.Point.Y, elevation).TransformBy(m);
				return new PolyVertex { Point = new Point2d(p.X, p.Y), Bulge = mirror ? -x.Bulge : x.Bulge, StartWidth = x.StartWidth * s, EndWidth = x.EndWidth * s };
			}).ToList();
		}
	}

	[Serializable]
	public class Polyline : Curve
	{
		List<PolyVertex> vertices = new List<PolyVertex>();

		public Polyline() { }
		public Polyline(int vertices) { this.vertices.Capacity = vertices; }

		public int NumberOfVertices => vertices.Count;
		public bool Closed { get; set; }
		public double Elevation { get; set; }
		public Vector3d Normal { get; set; } = Vector3d.ZAxis;

		public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) =>
			vertices.Insert(index, new PolyVertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });

		public Point2d GetPoint2dAt(int index) => vertices[index].Point;
		public double GetBulgeAt(int index) => vertices[index].Bulge;
		public void SetBulgeAt(int index, double bulge) { var v = vertices[index]; v.Bulge = bulge; vertices[index] = v; }

		/// <summary>Area enclosed by the polyline (closed by a straight segment when open), arcs included.</summary>
		public double Area
		{
			get
			{
				var outline = vertices.ToList();
				if (!Closed && outline.Count > 0)
				{
					var last = outline[outline.Count - 1];
					last.Bulge = 0;
					outline[outline.Count - 1] = last;
				}
				return Math.Abs(PolyVertex.SignedArea(outline));
			}
		}

		public double Length
		{
			get
			{
				double l = 0;
				for (int i = 0; i < vertices.Count - (Closed ? 0 : 1); i++)
				{
					Point2d p = vertices[i].Point, q = vertices[(i + 1) % vertices.Count].Point;
					double c = p.GetDistanceTo(q), b = vertices[i].Bulge, theta = 4 * Math.Atan(Math.Abs(b));
					l += b == 0 ? c : theta * c / (2 * Math.Sin(theta / 2));
				}
				return l;
			}
		}

		public override void TransformBy(Matrix3d m)
		{
			vertices = PolyVertex.Transform(vertices, m, Elevation, out double elevation);
			Elevation = elevation;
		}

		public override Extents3d GeometricExtents =>
			Extents3d.Of(PolyVertex.OutlinePoints(vertices, Closed).Select(p => new Point3d(p.X, p.Y, Elevation)));
	}

	[Serializable]
	public class DBText : Entity
	{
		string text = "";

		public virtual string TextString { get => text; set => text = value ?? ""; }
		public Point3d Position { get; set; }
		public Point3d AlignmentPoint { get; set; }
		public double Height { get; set; } = 2.5;
		public double WidthFactor { get; set; } = 1;
		public double Rotation { get; set; }
		public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;
		public bool IsDefaultAlignment => Justify == AttachmentPoint.BaseLeft;
		public ObjectId TextStyleId { get; set; }

		public override void SetDatabaseDefaults(Database database)
		{
			base.SetDatabaseDefaults(database);
			TextStyleId = database.Textstyle;
		}

		internal override void OnAdded(Database database)
		{
			base.OnAdded(database);
			if (TextStyleId.IsNull)
				TextStyleId = database.Textstyle;
		}

		/// <summary>Text box width; there are no font metrics here, so a character counts 0.6 of the height.</summary>
		internal double Width => TextString.Length * Height * WidthFactor * 0.6;

		/// <summary>Offset of the justification point from the left baseline point, in text coordinates.</summary>
		Vector3d JustifyOffset()
		{
			int j = (int)Justify;
			double dx = j >= 10 ? (j - 10) * Width / 2 : (j - 1) % 3 * Width / 2;
			double dy = j >= 10 ? 0 : j <= 3 ? Height : j <= 6 ? Height / 2 : 0;
			return new Vector3d(dx, dy, 0).TransformBy(Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin));
		}

		/// <summary>Puts the text's position where its alignment point and justification say.</summary>
		public void AdjustAlignment(Database alternateDatabaseToUse)
		{
			if (!IsDefaultAlignment)
				Position = AlignmentPoint - JustifyOffset();
		}

		public override void TransformBy(Matrix3d m)
		{
			Position = Position.TransformBy(m);
			AlignmentPoint = AlignmentPoint.TransformBy(m);
			Height *= m.GetScale();
			Rotation += AngleOf(m);
		}

		public override Extents3d GeometricExtents
		{
			get
			{
				var r = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin);
				return Extents3d.Of(new[] { new Vector3d(0, 0, 0), new Vector3d(Width, 0, 0), new Vector3d(0, Height, 0), new Vector3d(Width, Height, 0) }
					.Select(v => Position + v.TransformBy(r)));
			}
		}
	}

	[Serializable]
	public class AttributeDefinition : DBText
	{
		public string Tag { get; set; } = "";
		public string Prompt { get; set; } = "";
		public bool Constant { get; set; }
		public bool Invisible { get; set; }
		public bool Verifiable { get; set; }
		public bool Preset { get; set; }
		public bool LockPositionInBlock { get; set; }
	}

	[Serializable]
	public class AttributeReference : DBText
	{
		ObjectId fieldId;

		public string Tag { get; set; } = "";
		public bool Invisible { get; set; }
		public bool LockPositionInBlock { get; set; }

		/// <summary>With a fieldId set, the text is the fieldId's value.</summary>
		public override string TextString
		{
			get => fieldId.Target is Field f ? f.ToString() : base.TextString;
			set { fieldId = ObjectId.Null; base.TextString = value; }
		}

		public bool HasFields => fieldId.Target is Field;
		public ObjectId GetField() => fieldId;

		public ObjectId SetField(Field f)
		{
			if (f.Database == null)
				db.AddObject(f, id);
			fieldId = f.id;
			return fieldId;
		}

		/// <summary>Takes the definition's properties, placed by the block reference's transform.</summary>
		public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
		{
			Tag = definition.Tag;
			TextString = definition.TextString;
			Invisible = definition.Invisible;
			Visible = definition.Visible;
			LockPositionInBlock = definition.LockPositionInBlock;
			LayerId = definition.LayerId;
			Color = definition.Color;
			TextStyleId = definition.TextStyleId;
			WidthFactor = definition.WidthFactor;
			Justify = definition.Justify;
			Height = definition.Height * blockTransform.GetScale();
			Rotation = definition.Rotation + AngleOf(blockTransform);
			Position = definition.Position.TransformBy(blockTransform);
			AlignmentPoint = definition.AlignmentPoint.TransformBy(blockTransform);
		}
	}

	[Serializable]
	public class MText : Entity
	{
		public string Contents { get; set; } = "";
		public string Text => Contents;
		public Point3d Location { get; set; }
		public double TextHeight { get; set; } = 2.5;
		public double Width { get; set; }
		public double Rotation { get; set; }
		public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
		public ObjectId TextStyleId { get; set; }

		internal override void OnAdded(Database database)
		{
			base.OnAdded(database);
			if (TextStyleId.IsNull)
				TextStyleId = database.Textstyle;
		}

		public override void TransformBy(Matrix3d m)
		{
			Location = Location.TransformBy(m);
			TextHeight *= m.GetScale();
			Width *= m.GetScale();
			Rotation += AngleOf(m);
		}

		/// <summary>Box of the text (a character counts 0.6 of the height, as there are no font metrics).</summary>
		public override Extents3d GeometricExtents
		{
			get
			{
				var lines = Contents.Split(new[] { "\\P", "\n" }, StringSplitOptions.None);
				double w = Width > 0 ? Width : lines.Max(l => l.Length) * TextHeight * 0.6, h = lines.Length * TextHeight * 5 / 3;
				int a = (int)Attachment - 1;
				var topLeft = Location - new Vector3d(a % 3 * w / 2, -(a / 3) * h / 2, 0);
				return Extents3d.Of(new[] { topLeft, topLeft + new Vector3d(w, -h, 0) });
			}
		}
	}

	[Serializable]
	public class BlockReference : Entity
	{
		internal List<ObjectId> attributes = new List<ObjectId>();

		public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }

		public Point3d Position { get; set; }
		public double Rotation { get; set; }
		public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
		public Vector3d Normal { get; set; } = Vector3d.ZAxis;
		public ObjectId BlockTableRecord { get; private set; }
		public string Name => (BlockTableRecord.Target as BlockTableRecord)?.Name ?? "";
		public AttributeCollection AttributeCollection => new AttributeCollection(this);

		/// <summary>Block coordinates to drawing: move the block's origin to Position, scaled and rotated.</summary>
		public Matrix3d BlockTransform
		{
			get
			{
				var origin = (BlockTableRecord.Target as BlockTableRecord)?.Origin ?? Point3d.Origin;
				var scale = new Matrix3d(new double[] { ScaleFactors.X, 0, 0, 0, 0, ScaleFactors.Y, 0, 0, 0, 0, ScaleFactors.Z, 0, 0, 0, 0, 1 });
				return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.Rotation(Rotation, Normal, Point3d.Origin) * scale * Matrix3d.Displacement(-origin.GetAsVector());
			}
		}

		public override void TransformBy(Matrix3d m)
		{
			Position = Position.TransformBy(m);
			Rotation += AngleOf(m);
			double s = m.GetScale();
			ScaleFactors = new Scale3d(ScaleFactors.X * s, ScaleFactors.Y * s, ScaleFactors.Z * s);
			foreach (ObjectId a in AttributeCollection)
				((Entity)a.Target).TransformBy(m);
		}

		public override Extents3d GeometricExtents
		{
			get
			{
				var points = new List<Point3d>();
				if (BlockTableRecord.Target is BlockTableRecord btr)
					foreach (ObjectId id in btr)
						if (id.Target is Entity e && !(e is AttributeDefinition))
							try { points.AddRange(e.GeometricExtents.Corners().Select(p => p.TransformBy(BlockTransform))); }
							catch (Exception) { }
				foreach (ObjectId a in AttributeCollection)
					points.AddRange(((Entity)a.Target).GeometricExtents.Corners());
				return Extents3d.Of(points);
			}
		}

		/// <summary>A clone shows the same block; the attributes stay with the original.</summary>
		public override object Clone()
		{
			var copy = (BlockReference)base.Clone();
			copy.attributes.Clear();
			return copy;
		}

		internal override void RemoveMember(ObjectId member) => attributes.Remove(member);
		internal override void AddMember(ObjectId member) => attributes.Add(member);
	}

	public class AttributeCollection : IEnumerable
	{
		readonly BlockReference owner;
		internal AttributeCollection(BlockReference owner) { this.owner = owner; }

		public int Count => owner.attributes.Count;

		public ObjectId AppendAttribute(AttributeReference attribute)
		{
			if (owner.Database == null)
				throw new Exception(ErrorStatus.NotInDatabase, "The block reference is not in a database.");
			owner.Touch();
			owner.Database.AddObject(attribute, owner.Id);
			owner.attributes.Add(attribute.Id);
			return attribute.Id;
		}

		public IEnumerator GetEnumerator() => owner.attributes.ToList().GetEnumerator();
	}

	[Serializable]
	public class Hatch : Entity
	{
		List<List<PolyVertex>> loops = new List<List<PolyVertex>>();

		public string PatternName { get; private set; } = "SOLID";
		public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
		public double PatternScale { get; set; } = 1;
		public bool Associative { get; set; }
		public Vector3d Normal { get; set; } = Vector3d.ZAxis;
		public double Elevation { get; set; }
		public int NumberOfLoops => loops.Count;
		public double Area => loops.Sum(l => Math.Abs(PolyVertex.SignedArea(l)));

		public void SetHatchPattern(HatchPatternType patternType, string patternName)
		{
			PatternType = patternType;
			PatternName = patternName;
		}

		/// <summary>Adds the outline of each given polyline as a boundary loop.</summary>
		public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
		{
			var loop = new List<PolyVertex>();
			foreach (ObjectId id in dbObjIds)
			{
				// Only polylines are accepted here, and their widths are dropped. ZWCAD also takes
				// lines, arcs, circles and other curves as boundary objects.
				var pl = id.Target as Polyline ?? throw new Exception(ErrorStatus.InvalidInput, "A hatch boundary must be a polyline.");
				for (int i = 0; i < pl.NumberOfVertices; i++)
					loop.Add(new PolyVertex { Point = pl.GetPoint2dAt(i), Bulge = pl.GetBulgeAt(i) });
			}
			loops.Add(loop);
		}

		public List<Point2d> GetLoopPoints(int loopIndex) => loops[loopIndex].Select(v => v.Point).ToList();

		/// <summary>Computes the pattern lines for display; there is no display here.</summary>
		public void EvaluateHatch(bool underEstimateNumLines) { }

		public override void TransformBy(Matrix3d m)
		{
			double elevation = Elevation;
			loops = loops.Select(l => PolyVertex.Transform(l, m, Elevation, out elevation)).ToList();
			Elevation = elevation;
			PatternScale *= m.GetScale();
		}

		public override Extents3d GeometricExtents =>
			Extents3d.Of(loops.SelectMany(l => PolyVertex.OutlinePoints(l, true)).Select(p => new Point3d(p.X, p.Y, Elevation)));
	}

	[Serializable]
	public class RasterImage : Entity
	{
		public ObjectId ImageDefId { get; set; }
		public bool ImageTransparency { get; set; }
		public CoordinateSystem3d Orientation { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

		/// <summary>Size of the image in pixels.</summary>
		public double ImageWidth => (ImageDefId.Target as RasterImageDef)?.Size.X ?? 0;
		public double ImageHeight => (ImageDefId.Target as RasterImageDef)?.Size.Y ?? 0;

		/// <summary>
		/// This does nothing here; in ZWCAD it turns the reactors between images and their
		/// definitions on or off.
		/// </summary>
		public static void EnableReactors(bool enable) { }

		public void AssociateRasterDef(RasterImageDef imageDef) => ImageDefId = imageDef.ObjectId;

		public override void TransformBy(Matrix3d m)
		{
			var o = Orientation;
			Orientation = new CoordinateSystem3d(o.Origin.TransformBy(m), o.Xaxis.TransformBy(m), o.Yaxis.TransformBy(m));
		}

		public override Extents3d GeometricExtents
		{
			get
			{
				var o = Orientation;
				return Extents3d.Of(new[] { o.Origin, o.Origin + o.Xaxis, o.Origin + o.Yaxis, o.Origin + o.Xaxis + o.Yaxis });
			}
		}
	}

	[Serializable]
	class CellData
	{
		public string Text = "";
		public double TextHeight = 0.18;
		public CellAlignment Alignment = CellAlignment.TopLeft;
		public ObjectId TextStyleId;
		public bool MergeAll = true;
	}

	/// <summary>A rectangle of table cells; setting a property sets it on all its cells.</summary>
	public class CellRange
	{
		internal readonly Table table;
		internal readonly int top, left, bottom, right;

		internal CellRange(Table table, int top, int left, int bottom, int right)
		{
			this.table = table; this.top = top; this.left = left; this.bottom = bottom; this.right = right;
		}

		IEnumerable<CellData> Data()
		{
			for (int r = top; r <= bottom; r++)
				for (int c = left; c <= right; c++)
					yield return table.cells[r][c];
		}

		CellData First => table.cells[top][left];

		public Cell this[int row, int column] => new Cell(table, row, column);
		public double TextHeight { get => First.TextHeight; set { foreach (var d in Data()) d.TextHeight = value; } }
		public CellAlignment Alignment { get => First.Alignment; set { foreach (var d in Data()) d.Alignment = value; } }
		public ObjectId TextStyleId { get => First.TextStyleId; set { foreach (var d in Data()) d.TextStyleId = value; } }
		public bool IsMergeAllEnabled { get => First.MergeAll; set { foreach (var d in Data()) d.MergeAll = value; } }
	}

	public sealed class Cell : CellRange
	{
		internal Cell(Table table, int row, int column) : base(table, row, column, row, column) { }

		/// <summary>The cell's text; field codes in it show the current value of their object property.</summary>
		public string TextString
		{
			get => Field.EvaluateText(table.cells[top][left].Text);
			set => table.cells[top][left].Text = value ?? "";
		}
	}

	public sealed class Row : CellRange
	{
		internal Row(Table table, int row) : base(table, row, 0, row, table.NumColumns - 1) { }
		public double Height { get => table.rowHeights[top]; set => table.rowHeights[top] = value; }
	}

	public sealed class Column : CellRange
	{
		internal Column(Table table, int column) : base(table, 0, column, table.NumRows - 1, column) { }
		public double Width { get => table.columnWidths[left]; set => table.columnWidths[left] = value; }
	}

	public sealed class RowsCollection
	{
		readonly Table table;
		internal RowsCollection(Table table) { this.table = table; }
		public int Count => table.NumRows;
		public Row this[int index] => new Row(table, index);
	}

	public sealed class ColumnsCollection
	{
		readonly Table table;
		internal ColumnsCollection(Table table) { this.table = table; }
		public int Count => table.NumColumns;
		public Column this[int index] => new Column(table, index);
	}

	[Serializable]
	public class Table : Entity
	{
		internal List<double> rowHeights = new List<double>(), columnWidths = new List<double>();
		internal List<List<CellData>> cells = new List<List<CellData>>();
		[NonSerialized] List<string> savedTexts;

		public ObjectId TableStyle { get; set; }
		public Point3d Position { get; set; }
		public int NumRows => rowHeights.Count;
		public int NumColumns => columnWidths.Count;
		public RowsCollection Rows => new RowsCollection(this);
		public ColumnsCollection Columns => new ColumnsCollection(this);
		public CellRange Cells => new CellRange(this, 0, 0, NumRows - 1, NumColumns - 1);
		public double Height => rowHeights.Sum();
		public double Width => columnWidths.Sum();

		public void InsertRows(int row, double height, int rows)
		{
			for (int i = 0; i < rows; i++)
			{
				rowHeights.Insert(row, height);
				cells.Insert(row, columnWidths.Select(w => new CellData()).ToList());
			}
		}

		public void InsertColumns(int col, double width, int columns)
		{
			for (int i = 0; i < columns; i++)
			{
				columnWidths.Insert(col, width);
				foreach (var r in cells)
					r.Insert(col, new CellData());
			}
		}

		/// <summary>The table has no data link, so there is nothing to update.</summary>
		public void UpdateDataLink(UpdateDirection direction, UpdateOption option) { }

		/// <summary>The layout is the stored row heights and column widths.</summary>
		public void GenerateLayout() { }

		public override void TransformBy(Matrix3d m)
		{
			Position = Position.TransformBy(m);
			double s = m.GetScale();
			rowHeights = rowHeights.Select(h => h * s).ToList();
			columnWidths = columnWidths.Select(w => w * s).ToList();
		}

		/// <summary>Position is the top left corner.</summary>
		public override Extents3d GeometricExtents => Extents3d.Of(new[] { Position, Position + new Vector3d(Width, -Height, 0) });

		// Field codes name objects by number: translate them like the object ids when saving or cloning.
		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			if (!(context.Context is IIdMapper m))
				return;
			savedTexts = cells.SelectMany(r => r).Select(c => c.Text).ToList();
			foreach (var c in cells.SelectMany(r => r))
				c.Text = Field.MapIds(c.Text, m.Out);
		}

		[OnSerialized]
		void OnSerialized(StreamingContext context)
		{
			if (savedTexts == null)
				return;
			int i = 0;
			foreach (var c in cells.SelectMany(r => r))
				c.Text = savedTexts[i++];
			savedTexts = null;
		}

		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			if (context.Context is IIdMapper m)
				foreach (var c in cells.SelectMany(r => r))
					c.Text = Field.MapIds(c.Text, m.In);
		}
	}
}
