/*
 * Wraps a native beam info handle. The constructor copies attributes, placement and quantities out
 * of native memory, each only when its flag is set in details. Store writes the same selected
 * parts back after the base class stores its own data.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public class TBeamInfo : TElementInfo {

		public TBeamAttributes			Attributes;
		public TBeamPlacement			Placement;
		public TBeamQuantities			Quantities;

		internal TBeamInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.BeamInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.BeamInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.BeamInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        /// <summary>
        /// Base data is stored first. Parts not selected in details are skipped, so values that
        /// were never loaded are not written over the native data.
        /// </summary>
        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.BeamInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.BeamInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.BeamInfo_SetQuantities(intPtr, Quantities);
			}
		}

        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
