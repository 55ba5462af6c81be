/*
 * Wraps a native shell info handle using the same read-then-store pattern as roofs. Parts selected
 * in details are copied in at construction, and Store writes them back after the base data.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public class TShellInfo : TElementInfo {

		public TShellAttributes		Attributes;
		public TShellPlacement		Placement;
		public THorizontalStructureQuantities		Quantities;

		/// <summary>
		/// Parts whose flag is absent are not fetched and keep their default values, so check
		/// details before relying on them.
		/// </summary>
		internal TShellInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.ShellInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.ShellInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.ShellInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.ShellInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.ShellInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.ShellInfo_SetQuantities(intPtr, Quantities);
			}
		}

        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        /// <summary>
        /// Exposes the composite quantities to generic code that does not know the shell type.
        /// </summary>
        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
