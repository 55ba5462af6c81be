using System.Runtime.InteropServices;

namespace MelroBex
{
	// AddonBase.h: passed by value to AddonBase_Create
	[StructLayout(LayoutKind.Sequential)]
	public struct BTVersion
	{
		/// <summary>
		/// Field order and int size must match the native struct layout.
		/// </summary>
		public int major;
		public int minor;
		public int build;
	}
}
