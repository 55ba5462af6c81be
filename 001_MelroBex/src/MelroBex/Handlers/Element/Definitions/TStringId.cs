using System.Runtime.InteropServices;

namespace MelroBex.Handlers.Element.Definitions
{
	public struct TStringId
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = StringIdHelper.KStringIdSize)]
		private byte[] Data;
		public string Value
		{
			get { return StringIdHelper.ToString(Data); }
			set { StringIdHelper.Set(ref Data, value, StringIdHelper.KStringIdSize); }
		}
	}
}
