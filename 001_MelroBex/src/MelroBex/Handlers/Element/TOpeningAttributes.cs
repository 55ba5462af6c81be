using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
	public struct TOpeningAttributes
	{
		public TStringId PenId;
		public TStringId MaterialId;
		public double Width;
		public double Height;
		public TLongStringId ObjectId;
		public TLongStringId ObjectTypeId;
		public TStringId ParentId;
		public TObjectParameters ObjectParameters;
	}
}
