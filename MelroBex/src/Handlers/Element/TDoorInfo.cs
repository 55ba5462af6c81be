/*
 * Wraps a native door info handle using the shared opening attribute, placement and quantity
 * types. Each part is copied in from native code when details selects it, and Store writes the
 * same parts back.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public class TDoorInfo : TElementInfo {

		public TOpeningAttributes		Attributes;
		public TOpeningPlacement		Placement;
		public TOpeningQuantitiesBase	Quantities;

		internal TDoorInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.DoorInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.DoorInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.DoorInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.DoorInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.DoorInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.DoorInfo_SetQuantities(intPtr, Quantities);
			}
		}

        /// <summary>
        /// Always null, whatever Placement holds, so callers of ElementPlacement must handle a door
        /// with no element placement.
        /// </summary>
        public override TElementPlacement? ElementPlacement => null;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
