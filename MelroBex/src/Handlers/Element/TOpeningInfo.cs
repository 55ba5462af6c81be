/*
 * Wraps a native opening info handle with the same shape as the door wrapper. Each part is fetched
 * from native code in the constructor and written back in Store, but only when its details flag is
 * set.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public class TOpeningInfo : TElementInfo {

		public TOpeningAttributes		Attributes;
		public TOpeningPlacement		Placement;
		public TOpeningQuantitiesBase	Quantities;

		internal TOpeningInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.OpeningInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.OpeningInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.OpeningInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        /// <summary>
        /// Calls base.Store first, so shared element data is written before the opening parts.
        /// </summary>
        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.OpeningInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.OpeningInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.OpeningInfo_SetQuantities(intPtr, Quantities);
			}
		}

        /// <summary>
        /// Returns null regardless of Placement, so generic code gets no element placement for
        /// openings.
        /// </summary>
        public override TElementPlacement? ElementPlacement => null;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
