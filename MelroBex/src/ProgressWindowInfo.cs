using System.Runtime.InteropServices;

namespace MelroBex
{
	// ProgressWindowHandler.h: the state of the progress window, handed over as ProgressWindowInfo*
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class ProgressWindowInfo
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string iTitle;
		/// <summary>
		/// Sequential layout: the native side reads fields by position, so keep this order and add
		/// none in between.
		/// </summary>
		public int iPhases;
		public double iValue;
		public double iMinValue;
		public double iMaxValue;
	}
}
