// Stands in for the ZWCAD program: a console program that loads the plug-in acad_bimtools.dll from
// its folder, runs its ExtensionApplication, and then runs the commands typed at "Command: "
// (the plug-in's [CommandMethod]s and the host commands PLINE, SCALE, LIST, SAVEAS, OPEN, ZOOM, QUIT).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZwcadHost
{
	static class Program
	{
		static readonly Dictionary<string, MethodInfo> pluginCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<Type, object> commandObjects = new Dictionary<Type, object>();
		static Dictionary<string, Action<string>> hostCommands;
		static string supportPath;

		static Document Doc => Application.DocumentManager.MdiActiveDocument;

		[STAThread]
		static void Main()
		{
			supportPath = SupportFolder.Prepare();
			Application.SetSystemVariable("ROAMABLEROOTPREFIX", SupportFolder.RoamableRoot);
			Application.ZcadApplication = ComObject.Wrap(new ZcadApplicationObject(supportPath));
			Application.MenuGroups = ComObject.Wrap(new MenuGroupsObject());
			CommandLine.Install();
			hostCommands = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase)
			{
				["PLINE"] = a => Pline(), ["SCALE"] = a => Scale(), ["LIST"] = a => Lister.List(Doc),
				["SAVEAS"] = SaveAs, ["OPEN"] = Open, ["ZOOM"] = a => Zoom()
			};

			var doc = Application.DocumentManager.Add("");
			var app = LoadPlugin(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acad_bimtools.dll"));
			Application.DocumentManager.MdiActiveDocument = doc;

			while (true)
			{
				Console.Write("\nCommand: ");
				string line = Editor.ReadLine();
				if (line == null)
					break;
				line = line.Trim();
				if (line.Length == 0)
					continue;
				int space = line.IndexOf(' ');
				string name = (space < 0 ? line : line.Substring(0, space)).TrimStart('.', '_', '-');
				string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
				if (!hostCommands.ContainsKey(name) && !pluginCommands.ContainsKey(name) && SupportFolder.Aliases(supportPath).TryGetValue(name, out var command))
					name = command;
				if (name.Equals("QUIT", StringComparison.OrdinalIgnoreCase) || name.Equals("EXIT", StringComparison.OrdinalIgnoreCase))
					break;
				Run(name, rest);
			}
			try
			{
				app?.Terminate();
			}
			catch (System.Exception e)
			{
				Console.WriteLine("\n" + e);
			}
		}

		/// <summary>Loads the plug-in, collects its commands and runs its Initialize.</summary>
		static IExtensionApplication LoadPlugin(string path)
		{
			var asm = Assembly.LoadFrom(path);
			foreach (var type in asm.GetTypes())
				foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
					foreach (var attr in method.GetCustomAttributes<CommandMethodAttribute>())
						pluginCommands[attr.GlobalName] = method;
			var appType = asm.GetCustomAttribute<ExtensionApplicationAttribute>()?.Type;
			if (appType == null)
				return null;
			var app = (IExtensionApplication)Activator.CreateInstance(appType);
			try
			{
				app.Initialize();
			}
			catch (System.Exception e)
			{
				Console.WriteLine("\nError while loading " + Path.GetFileName(path) + ": " + e);
			}
			return app;
		}

		/// <summary>Runs a command; what it throws is printed and the program goes on.</summary>
		static void Run(string name, string argument)
		{
			try
			{
				if (hostCommands.TryGetValue(name, out var hostCommand))
					hostCommand(argument);
				else if (pluginCommands.TryGetValue(name, out var method))
				{
					object target = null;
					if (!method.IsStatic && !commandObjects.TryGetValue(method.DeclaringType, out target))
						commandObjects[method.DeclaringType] = target = Activator.CreateInstance(method.DeclaringType);
					method.Invoke(target, null);
				}
				else
					Console.Write("\nUnknown command \"" + name.ToUpperInvariant() + "\".  Press F1 for help.");
			}
			catch (System.Exception e)
			{
				Console.Write("\n" + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e) + "\n");
			}
		}

		static bool TryParsePoint(string text, out Point3d point)
		{
			var v = new double[3];
			var parts = text.Split(',');
			bool ok = parts.Length >= 2 && parts.Length <= 3 &&
				parts.Select((p, i) => double.TryParse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])).All(b => b);
			point = new Point3d(v[0], v[1], v[2]);
			return ok;
		}

		/// <summary>PLINE: points one a line; an empty line ends, C closes, ESC cancels.</summary>
		static void Pline()
		{
			var first = Doc.Editor.GetPoint("\nSpecify start point:");
			if (first.Status != PromptStatus.OK)
				return;
			var points = new List<Point3d> { first.Value };
			bool closed = false;
			while (true)
			{
				Console.Write(points.Count < 3 ? "\nSpecify next point: " : "\nSpecify next point or [Close]: ");
				string line = Editor.ReadLine();
				if (line == null || line.Trim().Equals("ESC", StringComparison.OrdinalIgnoreCase))
					return;
				line = line.Trim();
				if (line.Length == 0)
					break;
				if (line.Equals("C", StringComparison.OrdinalIgnoreCase) && points.Count >= 3)
				{
					closed = true;
					break;
				}
				if (TryParsePoint(line, out var p))
					points.Add(p);
				else
					Console.Write("\nInvalid point or option keyword required.");
			}
			if (points.Count < 2)
				return;
			var db = Doc.Database;
			using (var tr = db.TransactionManager.StartTransaction())
			{
				var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
				var pl = new Polyline(points.Count);
				for (int i = 0; i < points.Count; i++)
					pl.AddVertexAt(i, new Point2d(points[i].X, points[i].Y), 0, 0, 0);
				pl.Elevation = points[0].Z;
				pl.Closed = closed;
				space.AppendEntity(pl);
				tr.AddNewlyCreatedDBObject(pl, true);
				tr.Commit();
			}
		}

		/// <summary>SCALE: an entity (its handle), a base point and a factor.</summary>
		static void Scale()
		{
			var ed = Doc.Editor;
			var ent = ed.GetEntity("\nSelect object:");
			if (ent.Status != PromptStatus.OK)
				return;
			var basePoint = ed.GetPoint("\nSpecify base point:");
			if (basePoint.Status != PromptStatus.OK)
				return;
			double factor;
			while (true)
			{
				var f = ed.GetString("\nSpecify scale factor:");
				if (f.Status != PromptStatus.OK)
					return;
				if (double.TryParse(f.StringResult, NumberStyles.Float, CultureInfo.InvariantCulture, out factor) && factor > 0)
					break;
				Console.Write("\nRequires a positive number.");
			}
			using (var tr = Doc.Database.TransactionManager.StartTransaction())
			{
				var e = (Entity)tr.GetObject(ent.ObjectId, OpenMode.ForWrite);
				e.TransformBy(Matrix3d.Scaling(factor, basePoint.Value));
				tr.Commit();
			}
		}

		static string FileArgument(string argument, string prompt)
		{
			if (argument.Length > 0)
				return argument;
			Console.Write(prompt);
			string line = Editor.ReadLine();
			return line == null || line.Trim().Length == 0 || line.Trim().Equals("ESC", StringComparison.OrdinalIgnoreCase) ? null : line.Trim();
		}

		static void SaveAs(string argument)
		{
			string path = FileArgument(argument, "\nSave drawing as: ");
			if (path != null)
				Doc.Database.SaveAs(path, DwgVersion.Current);
		}

		static void Open(string argument)
		{
			string path = FileArgument(argument, "\nFile to open: ");
			if (path != null)
				Application.DocumentManager.Open(path, false);
		}

		/// <summary>ZOOM: takes its option; there is no view to change here.</summary>
		static void Zoom()
		{
			Console.Write("\nSpecify corner of window, enter a scale factor (nX or nXP), or [All/Center/Dynamic/Extents/Previous/Scale/Window/Object] <real time>: ");
			Editor.ReadLine();
		}
	}
}
