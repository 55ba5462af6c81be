/*
 * Wraps a native roof info handle and shares the horizontal structure quantity type with slabs and
 * shells. Attributes, placement and quantities are each read in the constructor and written back
 * in Store, only when details selects them.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public class TRoofInfo : TElementInfo {

		public TRoofAttributes		Attributes;
		public TRoofPlacement		Placement;
		public THorizontalStructureQuantities		Quantities;

		internal TRoofInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.RoofInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.RoofInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.RoofInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.RoofInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.RoofInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.RoofInfo_SetQuantities(intPtr, Quantities);
			}
		}

        /// <summary>
        /// If placement was not requested, this reads from a Placement that was never loaded and
        /// still holds its default value.
        /// </summary>
        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
