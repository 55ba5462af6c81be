// Stands in for ZWCAD's .NET API (ZwManaged.dll), namespace ZwSoft.ZwCAD.DatabaseServices:
// the in-memory drawing database with object ids, handles, transactions and cloning.
//
// Drawing files: Database.SaveAs / ReadDwgFile use this stand-in's OWN file format, NOT DWG.
// A file is the text line "ZWMANAGED-DRAWING 1" followed by a .NET BinaryFormatter serialization
// of the database's objects, in which every object id is written as the handle of its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ZwSoft.ZwCAD.LayerManager;
using ZwSoft.ZwCAD.Runtime;
using Exception = ZwSoft.ZwCAD.Runtime.Exception;

namespace ZwSoft.ZwCAD.DatabaseServices
{
	/// <summary>Translates object ids while objects are serialized (Out) and read back (In).</summary>
	interface IIdMapper
	{
		long Out(long ptr);
		long In(long stored);
	}

	/// <summary>Session-wide id of a database-resident object; OldIdPtr is its number.</summary>
	[Serializable]
	public struct ObjectId : ISerializable, IEquatable<ObjectId>
	{
		static readonly Dictionary<long, DBObject> live = new Dictionary<long, DBObject>();
		static long next = 0x1000;

		readonly long ptr;

		public ObjectId(IntPtr oldId) { ptr = oldId.ToInt64(); }
		ObjectId(SerializationInfo info, StreamingContext context)
		{
			long stored = info.GetInt64("id");
			ptr = context.Context is IIdMapper m && stored != 0 ? m.In(stored) : stored;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context) =>
			info.AddValue("id", context.Context is IIdMapper m && ptr != 0 ? m.Out(ptr) : ptr);

		internal static ObjectId Allocate() => new ObjectId(new IntPtr(next += 8));
		internal static void Bind(ObjectId id, DBObject obj) => live[id.ptr] = obj;
		internal DBObject Target => ptr != 0 && live.TryGetValue(ptr, out var o) ? o : null;
		internal long Ptr => ptr;

		public static ObjectId Null => default(ObjectId);
		public IntPtr OldIdPtr => new IntPtr(ptr);
		public bool IsNull => ptr == 0;
		public bool IsErased => Target?.IsErased ?? false;
		public Database Database => Target?.Database;
		public Handle Handle => Target?.Handle ?? new Handle(0);

		public DBObject GetObject(OpenMode mode)
		{
			var obj = Target ?? throw new Exception(ErrorStatus.NullObjectId);
			var tr = obj.Database?.TransactionManager.TopTransaction;
			// Without a running transaction this hands back the object itself. ZWCAD's
			// ObjectId.GetObject needs a top transaction and throws when there is none.
			return tr != null ? tr.GetObject(this, mode) : obj;
		}

		public bool Equals(ObjectId other) => ptr == other.ptr;
		public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
		public override int GetHashCode() => ptr.GetHashCode();
		public static bool operator ==(ObjectId a, ObjectId b) => a.ptr == b.ptr;
		public static bool operator !=(ObjectId a, ObjectId b) => a.ptr != b.ptr;
		public override string ToString() => "(" + ptr + ")";
	}

	[Serializable]
	public struct Handle : IEquatable<Handle>
	{
		public Handle(long value) { Value = value; }
		public long Value { get; }
		public bool Equals(Handle other) => Value == other.Value;
		public override string ToString() => Value.ToString("X");
	}

	public class ObjectIdCollection : IEnumerable, IDisposable
	{
		readonly List<ObjectId> ids = new List<ObjectId>();
		public ObjectIdCollection() { }
		public ObjectIdCollection(ObjectId[] ids) { this.ids.AddRange(ids); }
		public int Count => ids.Count;
		public ObjectId this[int index] => ids[index];
		public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
		public bool Contains(ObjectId id) => ids.Contains(id);
		public void Remove(ObjectId id) => ids.Remove(id);
		public IEnumerator GetEnumerator() => ids.GetEnumerator();
		public void Dispose() { }
	}

	public struct IdPair
	{
		public IdPair(ObjectId key, ObjectId value) { Key = key; Value = value; }
		public ObjectId Key { get; }
		public ObjectId Value { get; }
	}

	/// <summary>Source id to clone id, filled by WblockCloneObjects.</summary>
	public class IdMapping : IEnumerable, IDisposable
	{
		internal readonly List<IdPair> pairs = new List<IdPair>();
		public IdPair this[ObjectId key] => pairs.First(p => p.Key == key);
		public bool Contains(ObjectId key) => pairs.Any(p => p.Key == key);
		public IEnumerator GetEnumerator() => pairs.GetEnumerator();
		public void Dispose() { }
	}

	public class ObjectEventArgs : EventArgs
	{
		public ObjectEventArgs(DBObject obj) { DBObject = obj; }
		public DBObject DBObject { get; }
	}

	public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

	public class TransactionManager
	{
		readonly Database db;
		internal readonly List<Transaction> stack = new List<Transaction>();
		internal TransactionManager(Database db) { this.db = db; }

		public Transaction TopTransaction => stack.Count > 0 ? stack[stack.Count - 1] : null;

		public Transaction StartTransaction()
		{
			var tr = new Transaction(db);
			stack.Add(tr);
			return tr;
		}
	}

	/// <summary>
	/// Commit keeps the changes; Abort (or Dispose without Commit) drops the objects the transaction
	/// added and puts back the state of the objects it opened for write.
	/// </summary>
	public class Transaction : IDisposable
	{
		readonly Database db;
		readonly List<DBObject> added = new List<DBObject>();
		readonly List<DBObject> touched = new List<DBObject>();
		readonly Dictionary<DBObject, DBObject> before = new Dictionary<DBObject, DBObject>();
		bool ended;

		internal Transaction(Database db) { this.db = db; }

		public TransactionManager TransactionManager => db.TransactionManager;

		public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
		public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

		public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
		{
			var obj = id.Target ?? throw new Exception(ErrorStatus.NullObjectId);
			if (obj.IsErased && !openErased)
				throw new Exception(ErrorStatus.WasErased);
			// ForRead returns the same object as ForWrite, and nothing here stops a change to an
			// object opened only for read. ZWCAD throws NotOpenForWrite in that case.
			if (mode == OpenMode.ForWrite)
				obj.Touch();
			return obj;
		}

		public void AddNewlyCreatedDBObject(DBObject obj, bool add)
		{
			if (add && !added.Contains(obj) && obj.Database != null && !IsAddedBelow(obj))
				added.Add(obj);
		}

		bool IsAddedBelow(DBObject obj) => db.TransactionManager.stack.Any(t => t.added.Contains(obj));

		internal void Added(DBObject obj) => added.Add(obj);

		internal void Touched(DBObject obj)
		{
			if (before.ContainsKey(obj) || added.Contains(obj))
				return;
			before[obj] = Database.DeepCopy(obj, null);
			touched.Add(obj);
		}

		public void Commit()
		{
			End();
			var parent = db.TransactionManager.TopTransaction;
			if (parent != null)
			{
				parent.added.AddRange(added);
				foreach (var obj in touched)
					if (!parent.before.ContainsKey(obj) && !parent.added.Contains(obj))
					{
						parent.before[obj] = before[obj];
						parent.touched.Add(obj);
					}
				return;
			}
			foreach (var obj in added.Concat(touched))
				obj.writeEnabled = false;
			foreach (var obj in touched.Where(o => !o.IsErased))
				db.OnObjectModified(obj);
		}

		public void Abort()
		{
			End();
			foreach (var obj in touched)
				Database.CopyState(before[obj], obj);
			foreach (var obj in added)
				db.Drop(obj);
			foreach (var obj in added.Concat(touched))
				obj.writeEnabled = false;
		}

		void End()
		{
			if (ended)
				throw new InvalidOperationException("The transaction has already ended.");
			ended = true;
			db.TransactionManager.stack.Remove(this);
		}

		public void Dispose()
		{
			if (!ended)
				Abort();
		}
	}

	public class Database : IDisposable
	{
		/// <summary>What a drawing file holds besides its objects.</summary>
		[Serializable]
		class Header
		{
			public ObjectId BlockTable, LayerTable, TextStyleTable, RegAppTable, NamedObjects, Clayer, Textstyle;
			public long HandSeed;
			public LayerFilterTree LayerFilters;
			public List<DBObject> Objects;
		}

		Header h = new Header { HandSeed = 1 };
		readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();

		public Database(bool buildDefaultDrawing, bool noDocument)
		{
			TransactionManager = new TransactionManager(this);
			if (buildDefaultDrawing)
				BuildDefaults();
		}

		void BuildDefaults()
		{
			h.NamedObjects = AddObject(new DBDictionary(), ObjectId.Null);
			var blocks = new BlockTable();
			h.BlockTable = AddObject(blocks, ObjectId.Null);
			blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
			blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
			var layers = new LayerTable();
			h.LayerTable = AddObject(layers, ObjectId.Null);
			h.Clayer = layers.Add(new LayerTableRecord { Name = "0" });
			var styles = new TextStyleTable();
			h.TextStyleTable = AddObject(styles, ObjectId.Null);
			h.Textstyle = styles.Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
			var regApps = new RegAppTable();
			h.RegAppTable = AddObject(regApps, ObjectId.Null);
			regApps.Add(new RegAppTableRecord { Name = "ACAD" });
			var nod = (DBDictionary)h.NamedObjects.Target;
			var tableStyles = new DBDictionary();
			nod.SetAt("ACAD_TABLESTYLE", tableStyles);
			tableStyles.SetAt("Standard", new TableStyle());
			h.LayerFilters = new LayerFilterTree();
		}

		public TransactionManager TransactionManager { get; }
		public string Filename { get; private set; } = "";
		public ObjectId BlockTableId => h.BlockTable;
		public ObjectId LayerTableId => h.LayerTable;
		public ObjectId TextStyleTableId => h.TextStyleTable;
		public ObjectId RegAppTableId => h.RegAppTable;
		public ObjectId NamedObjectsDictionaryId => h.NamedObjects;
		public ObjectId TableStyleDictionaryId => ((DBDictionary)h.NamedObjects.Target).GetAt("ACAD_TABLESTYLE");
		public ObjectId CurrentSpaceId => ((BlockTable)h.BlockTable.Target)[BlockTableRecord.ModelSpace];
		public ObjectId Clayer { get => h.Clayer; set => h.Clayer = value; }
		public ObjectId Textstyle { get => h.Textstyle; set => h.Textstyle = value; }
		public LayerFilterTree LayerFilters { get => h.LayerFilters; set => h.LayerFilters = value; }
		public ObjectContextManager ObjectContextManager { get; } = new ObjectContextManager();

		public event ObjectEventHandler ObjectModified;

		internal void OnObjectModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));

		/// <summary>Makes obj resident: new handle and id, owned by owner; a running transaction records it.</summary>
		internal ObjectId AddObject(DBObject obj, ObjectId owner)
		{
			if (obj.Database != null)
				throw new Exception(ErrorStatus.InvalidInput, "The object is already in a database.");
			obj.id = ObjectId.Allocate();
			obj.handle = h.HandSeed++;
			obj.ownerId = owner;
			Register(obj);
			if (obj is Entity ent)
				ent.OnAdded(this);
			TransactionManager.TopTransaction?.Added(obj);
			return obj.id;
		}

		void Register(DBObject obj)
		{
			obj.db = this;
			obj.writeEnabled = true;
			ObjectId.Bind(obj.id, obj);
			objects[obj.handle] = obj;
		}

		/// <summary>An object dropped by an aborted transaction.</summary>
		internal void Drop(DBObject obj)
		{
			obj.erased = true;
			objects.Remove(obj.handle);
		}

		internal IEnumerable<DBObject> Objects => objects.Values.Where(o => !o.IsErased);

		/// <summary>
		/// createIfNotFound and identifier are ignored, so an unknown handle always throws
		/// UnknownHandle. In ZWCAD, createIfNotFound set to true gives a new id instead.
		/// </summary>
		public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
		{
			if (objects.TryGetValue(objHandle.Value, out var obj))
				return obj.id;
			throw new Exception(ErrorStatus.UnknownHandle);
		}

		#region Drawing file (own format, not DWG)
		const string FileTag = "ZWMANAGED-DRAWING 1";

		class SaveMapper : IIdMapper
		{
			public Database Db;
			public long Out(long ptr) { var o = new ObjectId(new IntPtr(ptr)).Target; return o != null && o.Database == Db && !o.IsErased ? o.handle : 0; }
			public long In(long stored) => stored;
		}

		class LoadMapper : IIdMapper
		{
			public readonly Dictionary<long, ObjectId> ByHandle = new Dictionary<long, ObjectId>();
			public long Out(long ptr) => ptr;
			public long In(long handle)
			{
				if (!ByHandle.TryGetValue(handle, out var id))
					ByHandle[handle] = id = ObjectId.Allocate();
				return id.Ptr;
			}
		}

		/// <summary>
		/// The version argument is ignored: every file is written in the one format named above.
		/// </summary>
		public void SaveAs(string fileName, DwgVersion version)
		{
			h.Objects = Objects.OrderBy(o => o.handle).ToList();
			using (var fs = File.Create(fileName))
			{
				var tag = Encoding.ASCII.GetBytes(FileTag + "\n");
				fs.Write(tag, 0, tag.Length);
				Formatter(new SaveMapper { Db = this }).Serialize(fs, h);
			}
			h.Objects = null;
			Filename = Path.GetFullPath(fileName);
		}

		/// <summary>
		/// mode, allowCPConversion and password are ignored; only the file's tag line is checked
		/// before the objects are read.
		/// </summary>
		public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
		{
			if (!File.Exists(fileName))
				throw new Exception(ErrorStatus.FileNotFound, "File not found: " + fileName);
			using (var fs = File.OpenRead(fileName))
			{
				var tag = new byte[FileTag.Length + 1];
				if (fs.Read(tag, 0, tag.Length) != tag.Length || Encoding.ASCII.GetString(tag) != FileTag + "\n")
					throw new Exception(ErrorStatus.BadDwgHeader, "Not a drawing file of this program: " + fileName);
				h = (Header)Formatter(new LoadMapper()).Deserialize(fs);
			}
			objects.Clear();
			foreach (var obj in h.Objects)
			{
				Register(obj);
				obj.writeEnabled = false;
			}
			h.Objects = null;
			Filename = Path.GetFullPath(fileName);
		}
		#endregion

		#region Copying objects
		static BinaryFormatter Formatter(IIdMapper mapper) =>
			new BinaryFormatter(null, new StreamingContext(StreamingContextStates.All, mapper));

		/// <summary>A detached copy of obj; the mapper translates the ids it holds (null keeps them).</summary>
		internal static T DeepCopy<T>(T obj, IIdMapper mapper)
		{
			var ms = new MemoryStream();
			Formatter(mapper).Serialize(ms, obj);
			ms.Position = 0;
			return (T)Formatter(null).Deserialize(ms);
		}

		/// <summary>Puts the persistent state of source into target (used to undo changes).</summary>
		internal static void CopyState(DBObject source, DBObject target)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized)
						f.SetValue(target, f.GetValue(source));
		}

		/// <summary>Clones objects of a source database into this one while they are copied.</summary>
		class CloneMapper : IIdMapper
		{
			public Database Source, Target;
			public readonly Dictionary<long, ObjectId> Map = new Dictionary<long, ObjectId>();
			public readonly Queue<DBObject> Pending = new Queue<DBObject>();

			public long In(long stored) => stored;

			public long Out(long ptr)
			{
				if (Map.TryGetValue(ptr, out var mapped))
					return mapped.Ptr;
				var obj = new ObjectId(new IntPtr(ptr)).Target;
				if (obj == null || obj.Database != Source || obj.IsErased)
					return obj == null || obj.Database != Source ? ptr : 0;
				ObjectId to;
				if (obj.id == Source.h.NamedObjects)
					to = Target.h.NamedObjects;
				else if (obj is SymbolTable)
					to = Target.TableOf(obj.GetType()).id;
				else if (obj is SymbolTableRecord rec && Target.TableOf(Source.TableTypeOf(rec)).Has(rec.Name))
					to = Target.TableOf(Source.TableTypeOf(rec))[rec.Name];
				else
				{
					to = ObjectId.Allocate();
					Pending.Enqueue(obj);
				}
				Map[ptr] = to;
				return to.Ptr;
			}
		}

		SymbolTable TableOf(Type tableType) =>
			new[] { h.BlockTable, h.LayerTable, h.TextStyleTable, h.RegAppTable }.Select(i => (SymbolTable)i.Target).First(t => t.GetType() == tableType);

		Type TableTypeOf(SymbolTableRecord rec) => rec.OwnerId.Target.GetType();

		/// <summary>Deep-clones the given objects (block definitions with their entities, the layers,
		/// text styles and blocks they use) from their database into this one.</summary>
		public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
		{
			var mapper = new CloneMapper { Target = this };
			var replaced = new HashSet<long>();
			foreach (ObjectId sid in identifiers)
			{
				var src = sid.Target;
				mapper.Source = src.Database;
				if (src is SymbolTableRecord rec && TableOf(mapper.Source.TableTypeOf(rec)).Has(rec.Name))
				{
					var existing = TableOf(mapper.Source.TableTypeOf(rec))[rec.Name];
					mapper.Map[sid.Ptr] = existing;
					if (cloning == DuplicateRecordCloning.Replace)
					{
						replaced.Add(existing.Ptr);
						mapper.Pending.Enqueue(src);
					}
				}
				else
					mapper.Out(sid.Ptr);
			}
			while (mapper.Pending.Count > 0)
			{
				var src = mapper.Pending.Dequeue();
				var copy = DeepCopy(src, mapper);
				bool replacing = replaced.Contains(copy.id.Ptr);
				if (replacing && copy.id.Target is BlockTableRecord old)
					foreach (ObjectId e in old)
						Drop(e.Target);
				copy.handle = replacing ? copy.id.Target.handle : h.HandSeed++;
				Register(copy);
				copy.writeEnabled = false;
				if (copy is SymbolTableRecord && !replacing)
					((SymbolTable)copy.ownerId.Target).records.Add(copy.id);
				mapping?.pairs.Add(new IdPair(src.id, copy.id));
			}
		}
		#endregion

		/// <summary>
		/// This does nothing here; in ZWCAD, disposing a database releases it.
		/// </summary>
		public void Dispose() { }
	}
}
