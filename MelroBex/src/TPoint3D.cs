/*
 * Three doubles laid out in sequence for the native point; GetCoordinateSystemOffset returns the
 * default (0, 0, 0) when it is not overridden.
 */
using System.Runtime.InteropServices;

namespace MelroBex
{
	// ProjectSettings.h: filled by ProjectSettings_GetCoordinateSystemOffset
	[StructLayout(LayoutKind.Sequential)]
	public struct TPoint3D
	{
		public double X;
		public double Y;
		public double Z;
	}
}
