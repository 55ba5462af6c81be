// Stands in for ZWCAD's .NET API (ZwManaged.dll): the small namespaces ZwSoft.ZwCAD.Runtime
// (plug-in attributes, IExtensionApplication, Exception), ZwSoft.ZwCAD.Colors,
// ZwSoft.ZwCAD.GraphicsInterface and ZwSoft.ZwCAD.LayerManager (layer filter tree kept in the drawing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZwSoft.ZwCAD.Runtime
{
	public interface IExtensionApplication
	{
		void Initialize();
		void Terminate();
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ExtensionApplicationAttribute : Attribute
	{
		public ExtensionApplicationAttribute(Type type) { Type = type; }
		public Type Type { get; }
	}

	[Flags]
	public enum CommandFlags { Modal = 0, Session = 0x200000 }

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class CommandMethodAttribute : Attribute
	{
		/// <summary>
		/// This stub drops the flags argument, while ZWCAD's attribute keeps it and exposes it
		/// through a Flags property.
		/// </summary>
		public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; }
		public string GlobalName { get; }
	}

	public enum ErrorStatus { NotApplicable = 3, InvalidInput = 5, InvalidExtents = 21, KeyNotFound = 37, DuplicateKey = 38, UnknownHandle = 59, NullObjectId = 62, WasErased = 84, NotInDatabase = 98, FileNotFound = 111, BadDwgHeader = 112 }

	[Serializable]
	public class Exception : System.Exception
	{
		public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
		public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
		public ErrorStatus ErrorStatus { get; }
	}
}

namespace ZwSoft.ZwCAD.Colors
{
	public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195 }

	[Serializable]
	public sealed class Color
	{
		public Color() { ColorMethod = ColorMethod.ByLayer; ColorIndex = 256; }

		public ColorMethod ColorMethod { get; private set; }
		public short ColorIndex { get; private set; }
		public byte Red { get; private set; }
		public byte Green { get; private set; }
		public byte Blue { get; private set; }
		public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;

		/// <summary>As in ZWCAD, the index decides: 0 is ByBlock, 256 ByLayer, anything else an ACI color.</summary>
		public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
		{
			var c = new Color { ColorIndex = colorIndex };
			c.ColorMethod = colorIndex == 0 ? ColorMethod.ByBlock : colorIndex == 256 ? ColorMethod.ByLayer : ColorMethod.ByAci;
			return c;
		}

		public static Color FromRgb(byte red, byte green, byte blue) => new Color { ColorMethod = ColorMethod.ByColor, ColorIndex = -1, Red = red, Green = green, Blue = blue };

		public override string ToString()
		{
			switch (ColorMethod)
			{
				case ColorMethod.ByLayer: return "BYLAYER";
				case ColorMethod.ByBlock: return "BYBLOCK";
				case ColorMethod.ByColor: return Red + "," + Green + "," + Blue;
				default: return ColorIndex.ToString();
			}
		}
	}
}

namespace ZwSoft.ZwCAD.GraphicsInterface
{
	/// <summary>Base of everything that can be drawn.</summary>
	[Serializable]
	public abstract class Drawable
	{
	}

	[Serializable]
	public struct FontDescriptor
	{
		public FontDescriptor(string typeface, bool bold, bool italic, int characterSet, int pitchAndFamily)
		{
			TypeFace = typeface; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily;
		}
		public string TypeFace { get; }
		public bool Bold { get; }
		public bool Italic { get; }
		public int CharacterSet { get; }
		public int PitchAndFamily { get; }
	}

	/// <summary>Geometry sink of a jig's preview; there is no screen here, so drawing shows nothing.</summary>
	public class WorldGeometry
	{
		public virtual bool Draw(Drawable value) => true;
	}

	public abstract class WorldDraw
	{
		public abstract WorldGeometry Geometry { get; }
	}
}

namespace ZwSoft.ZwCAD.LayerManager
{
	[Serializable]
	public class LayerFilter
	{
		public string Name { get; set; }
		public string FilterExpression { get; set; }
		public LayerFilterCollection NestedFilters { get; } = new LayerFilterCollection();
	}

	[Serializable]
	public class LayerFilterCollection : IEnumerable
	{
		readonly List<LayerFilter> items = new List<LayerFilter>();
		public int Count => items.Count;
		public LayerFilter this[int index] => items[index];
		public void Add(LayerFilter filter) => items.Add(filter);
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	[Serializable]
	public class LayerFilterTree
	{
		public LayerFilterTree() : this(new LayerFilter { Name = "All" }, null) { }
		public LayerFilterTree(LayerFilter root, LayerFilter current) { Root = root; Current = current; }
		public LayerFilter Root { get; }
		public LayerFilter Current { get; }
	}
}
