/*
 * Wraps a native skylight info handle. It copies attributes, placement and quantities in from
 * native code when details selects each, and Store writes the same selection back.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public class TSkylightInfo : TElementInfo {

		public TSkylightAttributes	Attributes;
		public TSkylightPlacement	Placement;
		public TSkylightQuantities	Quantities;

		internal TSkylightInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.SkylightInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.SkylightInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.SkylightInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        /// <summary>
        /// Each write is guarded by the flag used at load time, so parts that were never read are
        /// not sent back as defaults.
        /// </summary>
        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.SkylightInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.SkylightInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.SkylightInfo_SetQuantities(intPtr, Quantities);
			}
		}

        /// <summary>
        /// Unlike doors and openings, skylights expose the element placement held in their
        /// placement.
        /// </summary>
        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
