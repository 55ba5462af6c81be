/*
 * Wraps a native wall element handle. The constructor fills only the attribute, placement and
 * quantity groups whose flags are set in details, each through its own native getter. Store writes
 * back exactly those same groups through the matching setters, after the base class has stored its
 * part.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public class TWallInfo : TElementInfo
    {
        public TWallAttributes Attributes;		
        public TWallPlacement Placement;
        public TWallQuantities Quantities;

        internal TWallInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details)
        {
            if(details.HasFlag(DetailsType.Attributes))
                NativeInterface.WallInfo_GetAttributes(this.intPtr, out this.Attributes);
            if (details.HasFlag(DetailsType.Placement))
                NativeInterface.WallInfo_GetPlacement(this.intPtr, out this.Placement);
            if (details.HasFlag(DetailsType.Quantities))
                NativeInterface.WallInfo_GetQuantities(this.intPtr, out this.Quantities);

        }

        /// <summary>
        /// Checks the same details flags as the constructor, so a group that was never fetched is
        /// never pushed back with default contents.
        /// </summary>
        internal override void Store()
        {
            base.Store();
            if (details.HasFlag(DetailsType.Attributes))
                 NativeInterface.WallInfo_SetAttributes(this.intPtr, this.Attributes);
            if (details.HasFlag(DetailsType.Placement))
                NativeInterface.WallInfo_SetPlacement(this.intPtr, this.Placement);
            if (details.HasFlag(DetailsType.Quantities))
                NativeInterface.WallInfo_SetQuantities(this.intPtr, this.Quantities);
        }


        /// <summary>
        /// Forwards to the wall's own placement, so it reflects native data only when details
        /// included Placement.
        /// </summary>
        public override TElementPlacement? ElementPlacement => this.Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => this.Quantities.CompositeQuantities;
    }
}
