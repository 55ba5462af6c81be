namespace MelroBex.Handlers.Element.Definitions
{
	public struct TBool3
	{
		private TBool3Values Data;
		public bool? Value
		{
			get { return Data == TBool3Values.Unknown ? (bool?)null : Data == TBool3Values.True; }
			set { Data = value == null ? TBool3Values.Unknown : value.Value ? TBool3Values.True : TBool3Values.False; }
		}
	}
}
