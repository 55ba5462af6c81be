using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
	public struct TObjectPlacement
	{
		public TElementPlacement ElementPlacement;
	}

	public struct TObjectQuantities
	{
		public double Surface;
		public double Volume;
		public TCompositeQuantities CompositeQuantities;
	}
}
