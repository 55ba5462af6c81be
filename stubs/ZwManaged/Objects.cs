// Stands in for ZWCAD's .NET API (ZwManaged.dll), namespace ZwSoft.ZwCAD.DatabaseServices:
// database objects that are not entities (dictionaries, xrecords, xdata, symbol tables and their
// records, table styles, fields, raster image definitions) and the enumerations of the namespace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Runtime;
using Exception = ZwSoft.ZwCAD.Runtime.Exception;

namespace ZwSoft.ZwCAD.DatabaseServices
{
	public enum OpenMode { ForRead = 0, ForWrite = 1 }

	public enum DwgVersion { Current = 33 }

	public enum DuplicateRecordCloning { Ignore = 1, Replace = 2 }

	public enum DxfCode
	{
		Text = 1, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001
	}

	public enum LineWeight
	{
		ByLineWeightDefault = -3, LineWeight015 = 15, LineWeight018 = 18, LineWeight025 = 25
	}

	public enum UnitsValue { Undefined = 0 }

	public enum AnnotativeStates { NotApplicable = 0, False = 1, True = 2 }

	[Serializable]
	public struct TypedValue
	{
		public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
		public TypedValue(int typeCode) : this(typeCode, null) { }
		public short TypeCode { get; }
		public object Value { get; }
		public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
	}

	public class ResultBufferEnumerator : IEnumerator
	{
		readonly TypedValue[] values;
		int index = -1;
		internal ResultBufferEnumerator(TypedValue[] values) { this.values = values; }
		public TypedValue Current => values[index];
		object IEnumerator.Current => Current;
		public bool MoveNext() => ++index < values.Length;
		public void Reset() { index = -1; }
	}

	public sealed class ResultBuffer : IEnumerable, IDisposable
	{
		internal readonly List<TypedValue> values = new List<TypedValue>();
		public ResultBuffer() { }
		public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
		public void Add(TypedValue value) => values.Add(value);
		public TypedValue[] AsArray() => values.ToArray();
		public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values.ToArray());
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		/// <summary>
		/// Dispose does nothing in this stub, whereas the library's ResultBuffer frees its native
		/// buffer here.
		/// </summary>
		public void Dispose() { }
		public override string ToString() => "(" + string.Join("", values) + ")";
	}

	[Serializable]
	public abstract class DBObject : Drawable, IDisposable
	{
		[NonSerialized] internal Database db;
		[NonSerialized] internal bool writeEnabled;
		internal ObjectId id, ownerId, extDict;
		internal long handle;
		internal bool erased;
		List<TypedValue> xdata = new List<TypedValue>();

		public ObjectId ObjectId => id;
		public ObjectId Id => id;
		public Handle Handle => new Handle(handle);
		public Database Database => db;
		public ObjectId OwnerId => ownerId;
		public bool IsWriteEnabled => db == null || writeEnabled;
		public bool IsErased => erased;
		public ObjectId ExtensionDictionary => extDict;

		/// <summary>Records the object as opened for write in the running transaction (before it changes).</summary>
		internal void Touch()
		{
			if (db == null)
				return;
			db.TransactionManager.TopTransaction?.Touched(this);
			writeEnabled = true;
		}

		public void UpgradeOpen() => Touch();
		public void DowngradeOpen() { writeEnabled = false; }

		public void Erase() => Erase(true);

		public void Erase(bool erasing)
		{
			if (db == null || erased == erasing)
				return;
			Touch();
			var owner = ownerId.Target;
			owner?.Touch();
			erased = erasing;
			if (erasing)
				owner?.RemoveMember(id);
			else
				owner?.AddMember(id);
		}

		internal virtual void RemoveMember(ObjectId member) { }
		internal virtual void AddMember(ObjectId member) { }

		public void CreateExtensionDictionary()
		{
			if (!extDict.IsNull)
				return;
			Touch();
			extDict = db.AddObject(new DBDictionary(), id);
		}

		/// <summary>Extended data of all applications; setting replaces the data of the applications it names.</summary>
		public ResultBuffer XData
		{
			get => xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
			set
			{
				foreach (var group in Groups(value.values))
				{
					var old = Groups(xdata).FirstOrDefault(g => (string)g[0].Value == (string)group[0].Value);
					if (old != null)
						xdata.RemoveRange(xdata.IndexOf(old[0]), old.Count);
					if (group.Count > 1)
						xdata.AddRange(group);
				}
			}
		}

		public ResultBuffer GetXDataForApplication(string applicationName)
		{
			var group = Groups(xdata).FirstOrDefault(g => string.Equals((string)g[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
			return group == null ? null : new ResultBuffer(group.ToArray());
		}

		static List<List<TypedValue>> Groups(List<TypedValue> values)
		{
			var groups = new List<List<TypedValue>>();
			foreach (var v in values)
				if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
					groups.Add(new List<TypedValue> { v });
				else
					groups.LastOrDefault()?.Add(v);
			return groups;
		}

		/// <summary>A copy that is not in any database.</summary>
		public virtual object Clone()
		{
			var copy = Database.DeepCopy(this, null);
			copy.id = copy.ownerId = copy.extDict = ObjectId.Null;
			copy.handle = 0;
			copy.erased = false;
			return copy;
		}

		/// <summary>
		/// Empty in this stub, whereas disposing a DBObject in the library releases the native
		/// object it wraps.
		/// </summary>
		public virtual void Dispose() { }
	}

	[Serializable]
	public sealed class DBDictionaryEntry
	{
		public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
		public string Key { get; }
		public ObjectId Value { get; }
	}

	[Serializable]
	public class DBDictionary : DBObject, IEnumerable
	{
		readonly List<DBDictionaryEntry> entries = new List<DBDictionaryEntry>();

		public int Count => entries.Count;
		DBDictionaryEntry Find(string key) => entries.FirstOrDefault(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
		public bool Contains(string key) => Find(key) != null;
		public bool Contains(ObjectId id) => entries.Any(e => e.Value == id);
		public ObjectId GetAt(string key) => Find(key)?.Value ?? throw new Exception(ErrorStatus.KeyNotFound, key);

		/// <summary>Adds value under key; an object already stored under key is erased.</summary>
		public ObjectId SetAt(string key, DBObject value)
		{
			Touch();
			var old = Find(key);
			if (old != null)
			{
				entries.Remove(old);
				if (old.Value != value.id)
					old.Value.Target?.Erase();
			}
			if (value.Database == null)
				db.AddObject(value, id);
			entries.Add(new DBDictionaryEntry(key, value.id));
			return value.id;
		}

		public ObjectId Remove(string key)
		{
			Touch();
			var old = Find(key) ?? throw new Exception(ErrorStatus.KeyNotFound, key);
			entries.Remove(old);
			return old.Value;
		}

		internal override void RemoveMember(ObjectId member) => entries.RemoveAll(e => e.Value == member);
		public IEnumerator GetEnumerator() => entries.ToList().GetEnumerator();
	}

	[Serializable]
	public class Xrecord : DBObject
	{
		List<TypedValue> data = new List<TypedValue>();
		public ResultBuffer Data
		{
			get => new ResultBuffer(data.ToArray());
			set => data = value == null ? new List<TypedValue>() : value.values.ToList();
		}
	}

	[Serializable]
	public abstract class SymbolTable : DBObject, IEnumerable
	{
		internal readonly List<ObjectId> records = new List<ObjectId>();

		SymbolTableRecord Find(string name) =>
			records.Select(r => r.Target as SymbolTableRecord).FirstOrDefault(r => r != null && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

		public bool Has(string key) => Find(key) != null;
		public bool Has(ObjectId id) => records.Contains(id);
		public ObjectId this[string key] => Find(key)?.id ?? throw new Exception(ErrorStatus.KeyNotFound, key);

		public ObjectId Add(SymbolTableRecord value)
		{
			if (Has(value.Name))
				throw new Exception(ErrorStatus.DuplicateKey, value.Name);
			Touch();
			db.AddObject(value, id);
			records.Add(value.id);
			return value.id;
		}

		internal override void RemoveMember(ObjectId member) => records.Remove(member);
		internal override void AddMember(ObjectId member) => records.Add(member);
		public IEnumerator GetEnumerator() => records.ToList().GetEnumerator();
	}

	[Serializable] public class BlockTable : SymbolTable { }
	[Serializable] public class LayerTable : SymbolTable { }
	[Serializable] public class TextStyleTable : SymbolTable { }
	[Serializable] public class RegAppTable : SymbolTable { }

	[Serializable]
	public abstract class SymbolTableRecord : DBObject
	{
		string name = "";
		public string Name { get => name; set => name = value; }
	}

	[Serializable] public class RegAppTableRecord : SymbolTableRecord { }

	[Serializable]
	public class LayerTableRecord : SymbolTableRecord
	{
		public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
		public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;
		public bool IsHidden { get; set; }
		public bool IsOff { get; set; }
	}

	[Serializable]
	public class TextStyleTableRecord : SymbolTableRecord
	{
		public double TextSize { get; set; }
		public double XScale { get; set; } = 1;
		public FontDescriptor Font { get; set; }
		public string FileName { get; set; } = "";
	}

	[Serializable]
	public class BlockTableRecord : SymbolTableRecord, IEnumerable
	{
		public const string ModelSpace = "*Model_Space";
		public const string PaperSpace = "*Paper_Space";

		readonly List<ObjectId> entities = new List<ObjectId>();

		public Point3d Origin { get; set; }
		public string Comments { get; set; } = "";
		public UnitsValue Units { get; set; }
		public AnnotativeStates Annotative { get; set; }
		public bool IsLayout => Name.StartsWith(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
		public bool HasAttributeDefinitions => entities.Any(e => e.Target is AttributeDefinition);

		public ObjectId AppendEntity(Entity entity)
		{
			if (db == null)
				throw new Exception(ErrorStatus.NotInDatabase, "The block is not in a database.");
			Touch();
			db.AddObject(entity, id);
			entities.Add(entity.id);
			return entity.id;
		}

		/// <summary>The block references that show this block.</summary>
		public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
			new ObjectIdCollection(db.Objects.OfType<BlockReference>().Where(r => r.BlockTableRecord == id && !r.OwnerId.IsErased).Select(r => r.id).ToArray());

		internal override void RemoveMember(ObjectId member) => entities.Remove(member);
		internal override void AddMember(ObjectId member) => entities.Add(member);
		public IEnumerator GetEnumerator() => entities.ToList().GetEnumerator();
	}

	[Serializable]
	public class TableStyle : DBObject
	{
		public string Name { get; set; } = "Standard";
		public double HorizontalCellMargin { get; set; } = 0.06;
		public double VerticalCellMargin { get; set; } = 0.06;

		/// <summary>Stores the style under name in the database's table style dictionary.</summary>
		public ObjectId PostTableStyleToDatabase(Database database, string name)
		{
			Name = name;
			var dict = (DBDictionary)database.TableStyleDictionaryId.GetObject(OpenMode.ForWrite);
			return dict.SetAt(name, this);
		}
	}

	/// <summary>A field: text with codes like %&lt;\AcObjProp Object(%&lt;\_ObjId n&gt;%).Area \f "%lu2%pr2"&gt;% that show object properties.</summary>
	[Serializable]
	public class Field : DBObject
	{
		/// <summary>
		/// Only object-property codes are evaluated in this stub, by reading the .NET property with
		/// the same name through reflection; any other field code stays as raw text, whereas the
		/// library evaluates other kinds of field as well.
		/// </summary>
		static readonly Regex Code = new Regex(@"%<\\AcObjProp(?:\.[\d.]+)? Object\(%<\\_ObjId (\d+)>%\)\.(\w+)(?: \\f ""([^""]*)"")?>%");
		string code, value;

		public Field() : this("") { }
		public Field(string fieldCode) { code = fieldCode; }

		public string GetFieldCode() => code;
		public void Evaluate() => value = EvaluateText(code);
		public override string ToString() => value ?? EvaluateText(code);

		/// <summary>The text with each field code replaced by the property it shows ("####" when the object is gone).</summary>
		internal static string EvaluateText(string text)
		{
			if (text == null)
				return null;
			return Code.Replace(text, m =>
			{
				var obj = new ObjectId(new IntPtr(long.Parse(m.Groups[1].Value))).Target;
				var prop = obj == null || obj.IsErased ? null : obj.GetType().GetProperty(m.Groups[2].Value);
				if (prop == null)
					return "####";
				var v = prop.GetValue(obj);
				if (!(v is double d))
					return Convert.ToString(v, CultureInfo.InvariantCulture);
				string format = m.Groups[3].Value;
				var factor = Regex.Match(format, @"%ct8\[([^\]]+)\]");
				if (factor.Success)
					d *= double.Parse(factor.Groups[1].Value, CultureInfo.InvariantCulture);
				var precision = Regex.Match(format, @"%pr(\d)");
				string s = d.ToString("F" + (precision.Success ? precision.Groups[1].Value : "4"), CultureInfo.InvariantCulture);
				var separator = Regex.Match(format, @"%ds(\d+)");
				if (separator.Success)
					s = s.Replace(".", ((char)int.Parse(separator.Groups[1].Value)).ToString());
				var affix = Regex.Match(format, @"%ps\[([^,\]]*),([^\]]*)\]");
				return affix.Success ? affix.Groups[1].Value + s + affix.Groups[2].Value : s;
			});
		}

		/// <summary>Translates the object numbers inside field codes (for saving and cloning).</summary>
		internal static string MapIds(string text, Func<long, long> map) =>
			text == null ? null : Regex.Replace(text, @"(%<\\_ObjId )(\d+)(>%)", m => { long v = long.Parse(m.Groups[2].Value); return m.Groups[1].Value + (v == 0 ? 0 : map(v)) + m.Groups[3].Value; });
	}

	[Serializable]
	public class RasterImageDef : DBObject
	{
		const string DictionaryName = "ACAD_IMAGE_DICT";

		public string SourceFileName { get; set; } = "";
		public Vector2d Size { get; private set; }
		public bool IsLoaded { get; private set; }

		/// <summary>Reads the image's size; a relative path is taken from the drawing's folder.</summary>
		public void Load()
		{
			string path = SourceFileName.Replace('\\', Path.DirectorySeparatorChar);
			if (!Path.IsPathRooted(path) && db != null && db.Filename != "")
				path = Path.Combine(Path.GetDirectoryName(db.Filename), path);
			if (!File.Exists(path))
				throw new Exception(ErrorStatus.FileNotFound, "Image not found: " + SourceFileName);
			using (var image = System.Drawing.Image.FromFile(path))
				Size = new Vector2d(image.Width, image.Height);
			IsLoaded = true;
		}

		public static ObjectId GetImageDictionary(Database database)
		{
			var nod = (DBDictionary)database.NamedObjectsDictionaryId.Target;
			return nod.Contains(DictionaryName) ? nod.GetAt(DictionaryName) : ObjectId.Null;
		}

		public static ObjectId CreateImageDictionary(Database database)
		{
			var nod = (DBDictionary)database.NamedObjectsDictionaryId.Target;
			return nod.Contains(DictionaryName) ? nod.GetAt(DictionaryName) : nod.SetAt(DictionaryName, new DBDictionary());
		}
	}

	/// <summary>Annotation scales: every drawing here has the single scale 1:1.</summary>
	public class ObjectContext
	{
		public string Name => "1:1";
	}

	public class ObjectContextCollection
	{
		public ObjectContextCollection(string name) { Name = name; }
		public string Name { get; }
		public ObjectContext CurrentContext { get; } = new ObjectContext();
	}

	public class ObjectContextManager
	{
		public ObjectContextCollection GetContextCollection(string collectionName) => new ObjectContextCollection(collectionName);
	}
}

namespace ZwSoft.ZwCAD.DatabaseServices.Filters
{
	/// <summary>Base of the filters kept in a drawing.</summary>
	[Serializable]
	public abstract class Filter : DBObject
	{
	}
}
