using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
	public struct TBeamAttributes
	{
		public TStringId PenId;
		public TStringId MaterialId;
		public TStructureInfo Structure;
		public TExtrusionType ExtrusionType;
	}

	public struct TBeamPlacement
	{
		public TElementPlacement ElementPlacement;
	}

	public struct TBeamQuantities
	{
		public TGrossNet Volume;
		public double Length;
		public TCompositeQuantities CompositeQuantities;
	}
}
