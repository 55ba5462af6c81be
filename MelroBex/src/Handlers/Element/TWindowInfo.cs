/*
 * Wraps a native window element handle, using the opening attribute, placement and quantity types.
 * Like the other element wrappers, it reads only the groups whose flags are set in details when
 * constructed. Store then calls base.Store and writes back those same groups through the
 * window-specific native setters.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public class TWindowInfo : TElementInfo
    {
        public TOpeningAttributes Attributes;
        public TOpeningPlacement Placement;
        public TOpeningQuantitiesBase Quantities;


        internal TWindowInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details)
        {
            if (details.HasFlag(DetailsType.Attributes))
                NativeInterface.WindowInfo_GetAttributes(this.intPtr, out this.Attributes);
            if (details.HasFlag(DetailsType.Placement))
                NativeInterface.WindowInfo_GetPlacement(this.intPtr, out this.Placement);
            if (details.HasFlag(DetailsType.Quantities))
                NativeInterface.WindowInfo_GetQuantities(this.intPtr, out this.Quantities);
        }

        /// <summary>
        /// Skipped groups keep their default values and are not sent, so an object built with
        /// partial details cannot overwrite the unfetched native data.
        /// </summary>
        internal override void Store()
        {
            base.Store();
            if (details.HasFlag(DetailsType.Attributes))
                NativeInterface.WindowInfo_SetAttributes(this.intPtr, this.Attributes);
            if (details.HasFlag(DetailsType.Placement))
                NativeInterface.WindowInfo_SetPlacement(this.intPtr, this.Placement);
            if (details.HasFlag(DetailsType.Quantities))
                NativeInterface.WindowInfo_SetQuantities(this.intPtr, this.Quantities);
        }

        /// <summary>
        /// Windows expose no shared element placement here, so this stays null even when Placement
        /// was fetched.
        /// </summary>
        public override TElementPlacement? ElementPlacement => null;
        
        /// <summary>
        /// Taken from the opening quantities, so it reflects native data only when Quantities was
        /// among the requested details.
        /// </summary>
        public override TCompositeQuantities? CompositeQuantities => this.Quantities.CompositeQuantities;
    }
}
