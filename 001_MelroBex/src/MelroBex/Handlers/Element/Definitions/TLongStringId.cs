using System.Runtime.InteropServices;

namespace MelroBex.Handlers.Element.Definitions
{
	public struct TLongStringId
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = StringIdHelper.KLongStringIdSize)]
		private byte[] Data;
		public string Value
		{
			get { return StringIdHelper.ToString(Data); }
			set { StringIdHelper.Set(ref Data, value, StringIdHelper.KLongStringIdSize); }
		}
	}
}
