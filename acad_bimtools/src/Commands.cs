using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace acad_bimtools
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
	internal class Commands
	{
		internal static string MyCommandLocal
		{
			get
			{
				return Commands.ResourceManager.GetString("MyCommandLocal", Commands.resourceCulture);
			}
		}

		internal static string MyLispFunctionLocal
		{
			get
			{
				return Commands.ResourceManager.GetString("MyLispFunctionLocal", Commands.resourceCulture);
			}
		}

		internal static string MyPickFirstLocal
		{
			get
			{
				return Commands.ResourceManager.GetString("MyPickFirstLocal", Commands.resourceCulture);
			}
		}

		internal static string MySessionCmdLocal
		{
			get
			{
				return Commands.ResourceManager.GetString("MySessionCmdLocal", Commands.resourceCulture);
			}
		}

		internal Commands()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(Commands.resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("acad_bimtools.Commands", typeof(Commands).Assembly);
					Commands.resourceMan = resourceManager;
				}
				return Commands.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return Commands.resourceCulture;
			}
			set
			{
				Commands.resourceCulture = value;
			}
		}

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;
	}
}
