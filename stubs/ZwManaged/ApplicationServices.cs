// Stands in for ZWCAD's .NET API (ZwManaged.dll), namespace ZwSoft.ZwCAD.ApplicationServices:
// the application with its documents, system variables and dialogs. The host program
// (stubs/zwcad) creates the documents and sets ZcadApplication, MenuGroups and the system variables.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using Exception = ZwSoft.ZwCAD.Runtime.Exception;

namespace ZwSoft.ZwCAD.ApplicationServices
{
	public class DocumentCollectionEventArgs : EventArgs
	{
		public DocumentCollectionEventArgs(Document document) { Document = document; }
		public Document Document { get; }
	}

	public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

	public sealed class DocumentLock : IDisposable
	{
		public void Dispose() { }
	}

	public sealed class Document
	{
		readonly string name;

		internal Document(Database database, string name)
		{
			Database = database;
			this.name = name;
			Editor = new Editor(this);
		}

		public Database Database { get; }
		public Editor Editor { get; }

		/// <summary>The drawing's file, or its "DrawingN.dwg" name before it was saved.</summary>
		public string Name => Database.Filename != "" ? Database.Filename : name;

		public DocumentLock LockDocument() => new DocumentLock();

		/// <summary>Queues the string as command line input; a space or newline ends each word.</summary>
		public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Editor.Send(command);
	}

	public sealed class DocumentCollection
	{
		readonly List<Document> documents = new List<Document>();
		Document active;

		internal DocumentCollection() { }

		public event DocumentCollectionEventHandler DocumentActivated;

		/// <summary>Setting it activates the document (and raises DocumentActivated).</summary>
		public Document MdiActiveDocument
		{
			get => active;
			set
			{
				active = value;
				DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
			}
		}

		/// <summary>A new empty drawing, made active.</summary>
		public Document Add(string templateFileName)
		{
			var doc = new Document(new Database(true, false), "Drawing" + (documents.Count + 1) + ".dwg");
			documents.Add(doc);
			MdiActiveDocument = doc;
			return doc;
		}

		/// <summary>Opens a drawing file (this program's own format) and makes it active.</summary>
		public Document Open(string fileName, bool forReadOnly)
		{
			var db = new Database(false, false);
			db.ReadDwgFile(fileName, System.IO.FileShare.Read, true, "");
			var doc = new Document(db, fileName);
			documents.Add(doc);
			MdiActiveDocument = doc;
			return doc;
		}
	}

	public sealed class Window
	{
		public IntPtr Handle => IntPtr.Zero;
	}

	public static class Application
	{
		static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
		public static Version Version { get; } = new Version(23, 0, 0, 0);
		public static Window MainWindow { get; } = new Window();

		/// <summary>The program's COM application object (set by the host).</summary>
		public static object ZcadApplication { get; set; }

		/// <summary>The program's COM menu groups (set by the host).</summary>
		public static object MenuGroups { get; set; }

		public static object GetSystemVariable(string name) =>
			systemVariables.TryGetValue(name, out var value) ? value : throw new Exception(ErrorStatus.InvalidInput, "Unknown system variable " + name);

		public static void SetSystemVariable(string name, object value) => systemVariables[name] = value;

		public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow) => formToShow.ShowDialog();

		/// <summary>The alert goes to the command line: this program has no message boxes of its own.</summary>
		public static void ShowAlertDialog(string message) => Console.WriteLine("\n" + message);
	}
}
