using System;

namespace MelroBex.Handlers.Element.Definitions
{
	public struct TCompositeQuantities
	{
		private readonly IntPtr intPtrLayers;
		public void AddLayer(TLayerQuantity layer)
		{
			NativeIterface.CompositeQuantities_AddLayer(intPtrLayers, layer);
		}
	}
}
