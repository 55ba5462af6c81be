// Stands in for the ZWCAD program: its COM objects that the plug-in uses (application preferences
// with the support path, menu groups) and its support folder with the ZWCAD.pgp it ships.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ZwcadHost
{
	/// <summary>
	/// Hands a managed object to the plug-in as a COM object: the plug-in's interfaces (ZWCAD.* in its
	/// zwcad.cs) are embedded interop types that no other assembly can name, so the object is wrapped
	/// in a proxy that takes the casts to them and passes each call to the object's member of that name.
	/// </summary>
	class ComObject : RealProxy, IRemotingTypeInfo
	{
		readonly object target;
		ComObject(object target) : base(typeof(MarshalByRefObject)) { this.target = target; }

		public static object Wrap(object target) => new ComObject(target).GetTransparentProxy();

		public string TypeName { get; set; }
		public bool CanCastTo(Type fromType, object o) => true;

		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			try
			{
				var method = target.GetType().GetMethod(call.MethodName, BindingFlags.Public | BindingFlags.Instance);
				return new ReturnMessage(method.Invoke(target, call.Args), null, 0, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, call);
			}
		}
	}

	/// <summary>The application object (ZWCAD.IZcadApplication) with its preferences and their files.</summary>
	class ZcadApplicationObject
	{
		public ZcadApplicationObject(string supportPath) { SupportPath = supportPath; }
		public object Preferences => ComObject.Wrap(this);
		public object Files => ComObject.Wrap(this);
		public string SupportPath { get; }
	}

	class MenuGroupObject
	{
		readonly MenuGroupsObject owner;
		public MenuGroupObject(MenuGroupsObject owner, string name) { this.owner = owner; Name = name; }
		public string Name { get; }
		public void Unload() => owner.groups.Remove(this);
	}

	/// <summary>Loaded menu groups (ZWCAD.ZcadMenuGroups); Load reads a .mnu file's ***MENUGROUP= line.</summary>
	class MenuGroupsObject
	{
		internal readonly List<MenuGroupObject> groups = new List<MenuGroupObject>();

		public MenuGroupsObject() { groups.Add(new MenuGroupObject(this, "ZWCAD")); }

		public IEnumerator GetEnumerator() => groups.Select(ComObject.Wrap).ToList().GetEnumerator();

		public object Load(string MenuFileName, object BaseMenu = null)
		{
			if (!File.Exists(MenuFileName))
				throw new COMException("Menu file not found: " + MenuFileName);
			if (!MenuFileName.EndsWith(".mnu", StringComparison.OrdinalIgnoreCase))
				throw new COMException("Not a menu file this program reads: " + MenuFileName);
			string line = File.ReadLines(MenuFileName).FirstOrDefault(l => l.TrimStart().StartsWith("***MENUGROUP=", StringComparison.OrdinalIgnoreCase))
				?? throw new COMException("No ***MENUGROUP= line in " + MenuFileName);
			var group = new MenuGroupObject(this, line.Trim().Substring("***MENUGROUP=".Length).Trim());
			groups.Add(group);
			return ComObject.Wrap(group);
		}
	}

	static class SupportFolder
	{
		/// <summary>The program's roaming folder (system variable ROAMABLEROOTPREFIX, with a closing separator).</summary>
		public static string RoamableRoot =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZWSoft", "ZWCAD", "2023", "en-US") + Path.DirectorySeparatorChar;

		public static string Folder => Path.Combine(RoamableRoot, "Support");

		const string ShippedPgp =
			";  ZWCAD Program Parameters File\r\n" +
			";  External Command and Command Alias Definitions\r\n" +
			"\r\n" +
			";  External Commands\r\n" +
			"DEL,       DEL,            8,File to delete: ,\r\n" +
			"DIR,       DIR,            8,File specification: ,\r\n" +
			"SHELL,     ,               1,*OS Command: ,\r\n" +
			"\r\n" +
			";  Command Alias Definitions\r\n" +
			"A,         *ARC\r\n" +
			"C,         *CIRCLE\r\n" +
			"L,         *LINE\r\n" +
			"LI,        *LIST\r\n" +
			"PL,        *PLINE\r\n" +
			"SC,        *SCALE\r\n" +
			"Z,         *ZOOM\r\n";

		/// <summary>Creates the support folder with ZWCAD.pgp as the program ships it, where missing.</summary>
		public static string Prepare()
		{
			Directory.CreateDirectory(Folder);
			string pgp = Path.Combine(Folder, "ZWCAD.pgp");
			if (!File.Exists(pgp))
				File.WriteAllText(pgp, ShippedPgp);
			return Folder;
		}

		/// <summary>Command aliases ("ALIAS, *COMMAND") of the ZWCAD.pgp in the support path.</summary>
		public static Dictionary<string, string> Aliases(string supportPath)
		{
			var aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var dir in supportPath.Split(';'))
			{
				string pgp = Path.Combine(dir, "ZWCAD.pgp");
				if (!File.Exists(pgp))
					continue;
				foreach (var line in File.ReadAllLines(pgp, System.Text.Encoding.GetEncoding("ISO-8859-1")))
				{
					var parts = line.Split(',');
					if (parts.Length == 2 && !line.StartsWith(";") && parts[1].Trim().StartsWith("*"))
						aliases[parts[0].Trim()] = parts[1].Trim().Substring(1);
				}
				break;
			}
			return aliases;
		}
	}
}
