using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
	public struct TColumnPlacement
	{
		public TElementPlacement ElementPlacement;
	}

	public struct TColumnSegmentAttributes
	{
		public TStringId MaterialId;
		public TStructureInfo Structure;
		public TExtrusionType ExtrusionType;
	}

	public struct TColumnSegmentQuantity
	{
		public TGrossNet Volume;
		public double Surface;
	}
}
