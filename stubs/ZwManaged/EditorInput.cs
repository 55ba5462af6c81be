// Stands in for ZWCAD's .NET API (ZwManaged.dll), namespace ZwSoft.ZwCAD.EditorInput:
// the command line editor. Prompts print their message and read one line that the host program
// (stubs/zwcad) passes in: a point as x,y[,z], an entity as its handle, a string as typed;
// an empty line takes the default (or None), ESC or the end of the input cancels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

namespace ZwSoft.ZwCAD.EditorInput
{
	public enum PromptStatus { None = 5000, OK = 5100, Cancel = -5002, Error = -5001 }

	public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

	[Flags]
	public enum UserInputControls
	{
		NullResponseAccepted = 1, NoZeroResponseAccepted = 16, Accept3dCoordinates = 128
	}

	public abstract class PromptOptions
	{
		protected PromptOptions(string message) { Message = message; }
		public string Message { get; set; }
	}

	public class PromptStringOptions : PromptOptions
	{
		public PromptStringOptions(string message) : base(message) { }
		public bool AllowSpaces { get; set; }
		public bool UseDefaultValue { get; set; }
		public string DefaultValue { get; set; } = "";
	}

	public class PromptEntityOptions : PromptOptions
	{
		internal readonly List<KeyValuePair<Type, bool>> allowed = new List<KeyValuePair<Type, bool>>();
		internal string rejectMessage = "";

		public PromptEntityOptions(string message) : base(message) { }
		public bool AllowNone { get; set; }
		public void SetRejectMessage(string message) => rejectMessage = message;
		/// <summary>
		/// Classes may be added here without calling SetRejectMessage first. ZWCAD throws if
		/// AddAllowedClass comes before SetRejectMessage.
		/// </summary>
		public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));
	}

	public class PromptResult
	{
		internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
		public PromptStatus Status { get; }
		public string StringResult { get; }
	}

	public class PromptPointResult : PromptResult
	{
		internal PromptPointResult(PromptStatus status, Point3d value) : base(status, "") { Value = value; }
		public Point3d Value { get; }
	}

	public class PromptEntityResult : PromptResult
	{
		internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status, "") { ObjectId = id; }
		public ObjectId ObjectId { get; }
	}

	public abstract class JigPromptOptions
	{
		public string Message { get; set; } = "";
		public UserInputControls UserInputControls { get; set; }
	}

	public class JigPromptPointOptions : JigPromptOptions
	{
		public JigPromptPointOptions() { }
		public JigPromptPointOptions(string message) { Message = message; }
		public Point3d BasePoint { get; set; }
	}

	/// <summary>What a jig's Sampler asks for: read from the command line like any prompt.</summary>
	public class JigPrompts
	{
		readonly Editor editor;
		internal JigPrompts(Editor editor) { this.editor = editor; }
		internal PromptStatus LastStatus { get; private set; } = PromptStatus.OK;

		/// <summary>
		/// UserInputControls and BasePoint are ignored: the point is read as a plain typed line,
		/// with no rubber band and no check against a zero or null response.
		/// </summary>
		public PromptPointResult AcquirePoint(JigPromptPointOptions options)
		{
			var r = editor.ReadPoint(options.Message);
			LastStatus = r.Status;
			return r;
		}
	}

	public abstract class Jig
	{
		protected abstract SamplerStatus Sampler(JigPrompts prompts);
		internal SamplerStatus Sample(JigPrompts prompts) => Sampler(prompts);
		internal abstract void Apply();
	}

	public abstract class EntityJig : Jig
	{
		protected EntityJig(Entity entity) { Entity = entity; }
		protected Entity Entity { get; }
		protected abstract bool Update();
		internal override void Apply() => Update();
	}

	public abstract class DrawJig : Jig
	{
		protected abstract bool WorldDraw(WorldDraw draw);
		internal override void Apply() => WorldDraw(new PreviewDraw());

		class PreviewDraw : WorldDraw
		{
			public override WorldGeometry Geometry { get; } = new WorldGeometry();
		}
	}

	public sealed class Editor
	{
		static readonly Queue<string> pending = new Queue<string>();

		internal Editor(Document document) { Document = document; }

		/// <summary>Where prompts read their answers (set by the host program).</summary>
		public static TextReader Input { get; set; } = Console.In;

		public Document Document { get; }
		public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

		/// <summary>Queues words as command line input, read before the next typed line.</summary>
		internal static void Send(string text)
		{
			foreach (var word in text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				pending.Enqueue(word);
		}

		/// <summary>Raised for each line read, with whether it came from SendStringToExecute (the host shows it).</summary>
		public static event Action<string, bool> LineRead;

		/// <summary>The next line of command line input, null at its end.</summary>
		public static string ReadLine()
		{
			bool queued = pending.Count > 0;
			string line = queued ? pending.Dequeue() : Input.ReadLine();
			if (line != null)
				LineRead?.Invoke(line, queued);
			return line;
		}

		static bool IsEscape(string line) => line == null || line.Trim().Equals("ESC", StringComparison.OrdinalIgnoreCase);

		static void Prompt(string message, string defaultValue)
		{
			string m = (message ?? "").TrimEnd();
			if (m.EndsWith(":"))
				m = m.Substring(0, m.Length - 1).TrimEnd();
			Console.Write(m + (defaultValue != null ? " <" + defaultValue + ">" : "") + ": ");
		}

		public void WriteMessage(string message) => Console.Write(message);

		public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

		public PromptResult GetString(PromptStringOptions options)
		{
			Prompt(options.Message, options.UseDefaultValue ? options.DefaultValue : null);
			string line = ReadLine();
			if (IsEscape(line))
				return new PromptResult(PromptStatus.Cancel, "");
			if (!options.AllowSpaces && line.Contains(' '))
				line = line.Substring(0, line.IndexOf(' '));
			if (line.Length == 0)
				return options.UseDefaultValue ? new PromptResult(PromptStatus.OK, options.DefaultValue) : new PromptResult(PromptStatus.None, "");
			return new PromptResult(PromptStatus.OK, line);
		}

		public PromptPointResult GetPoint(string message) => ReadPoint(message);

		internal PromptPointResult ReadPoint(string message)
		{
			while (true)
			{
				Prompt(message, null);
				string line = ReadLine();
				if (IsEscape(line))
					return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
				if (line.Trim().Length == 0)
					return new PromptPointResult(PromptStatus.None, Point3d.Origin);
				var parts = line.Split(',');
				var values = new double[3];
				if (parts.Length >= 2 && parts.Length <= 3 && parts.Select((p, i) => double.TryParse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])).All(ok => ok))
					return new PromptPointResult(PromptStatus.OK, new Point3d(values[0], values[1], values[2]));
				Console.Write("\nInvalid point.");
			}
		}

		public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

		/// <summary>Reads an entity's handle (hexadecimal, as LIST shows it); it must lie in the current space.</summary>
		public PromptEntityResult GetEntity(PromptEntityOptions options)
		{
			var db = Document.Database;
			while (true)
			{
				Prompt(options.Message, null);
				string line = ReadLine();
				if (IsEscape(line))
					return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
				if (line.Trim().Length == 0)
					return new PromptEntityResult(PromptStatus.None, ObjectId.Null);
				Entity ent = null;
				if (long.TryParse(line.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long handle))
					try { ent = db.GetObjectId(false, new Handle(handle), 0).Target as Entity; }
					catch (Runtime.Exception) { }
				if (ent == null || ent.IsErased || ent.OwnerId != db.CurrentSpaceId)
					Console.Write("\n*Invalid selection*");
				else if (options.allowed.Count > 0 && !options.allowed.Any(a => a.Value ? ent.GetType() == a.Key : a.Key.IsInstanceOfType(ent)))
					Console.Write(options.rejectMessage);
				else
					return new PromptEntityResult(PromptStatus.OK, ent.ObjectId);
			}
		}

		/// <summary>Reads one point through the jig's Sampler, then lets the jig update itself.</summary>
		public PromptResult Drag(Jig jig)
		{
			// The Sampler runs once, on one typed point. In ZWCAD, Drag calls the Sampler again
			// and again as the cursor moves, until a point is picked or the drag is cancelled.
			var prompts = new JigPrompts(this);
			var status = jig.Sample(prompts);
			if (prompts.LastStatus != PromptStatus.OK)
				return new PromptResult(prompts.LastStatus, "");
			if (status == SamplerStatus.Cancel)
				return new PromptResult(PromptStatus.Cancel, "");
			jig.Apply();
			return new PromptResult(PromptStatus.OK, "");
		}
	}
}
