/*
 * Mirrors a native zone element. TZoneInfo loads attribute, placement and quantity groups selected
 * by details and stores them back in the same way. TZonePlacement is a marshalled struct filled by
 * the native placement getter. Its hidden handle lets callers attach related elements, wall parts
 * and beam parts by calling native code with that handle, not by changing the struct's managed
 * fields.
 */
using System;
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    /// <summary>
    /// Sequential layout lets the struct be marshalled field by field, so the field order here has
    /// to line up with the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TZonePlacement
    {
        /// <summary>
        /// Private and readonly, so managed code cannot set it. It only receives a value when the
        /// struct is filled by native marshalling, such as through ZoneInfo_GetPlacement.
        /// </summary>
        private readonly IntPtr intPtr;
        public double PosX;
        public double PosY;
        public double RefPosX;
        public double RefPosY;

        /// <summary>
        /// Passes the stored handle rather than this struct, so the relation is recorded against
        /// the native placement the handle refers to.
        /// </summary>
        public void AddRelatedElement(TElementType type, TStringId id)
        {
            NativeInterface.ZonePlacement_AddRelatedElement(this.intPtr, type, id);
        }

        public void AddRelatedWallPart(TZoneWallPart part)
        {
            NativeInterface.ZonePlacement_AddRelatedWallPart(this.intPtr, part);
        }

        public void AddRelatedBeamPart(TZoneBeamPart part)
        {
            NativeInterface.ZonePlacement_AddRelatedBeamPart(this.intPtr, part);
        }
    }

    public class TZoneInfo : TElementInfo
    {
        public TZoneAttributes Attributes;		
        public TZonePlacement Placement;
        public TZoneQuantities Quantities;

        internal TZoneInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details)
        {
            if(details.HasFlag(DetailsType.Attributes))
                NativeInterface.ZoneInfo_GetAttributes(this.intPtr, out this.Attributes);
            if(details.HasFlag(DetailsType.Placement))
                NativeInterface.ZoneInfo_GetPlacement(this.intPtr, out this.Placement);
            if(details.HasFlag(DetailsType.Quantities))
                NativeInterface.ZoneInfo_GetQuantities(this.intPtr, out this.Quantities);

        }

        internal override void Store()
        {            
            base.Store();
            if(details.HasFlag(DetailsType.Attributes))
                NativeInterface.ZoneInfo_SetAttributes(this.intPtr, this.Attributes);
            if(details.HasFlag(DetailsType.Placement))
                NativeInterface.ZoneInfo_SetPlacement(this.intPtr, this.Placement);
            if(details.HasFlag(DetailsType.Quantities))
                NativeInterface.ZoneInfo_SetQuantities(this.intPtr, this.Quantities);
        }

        /// <summary>
        /// Zones report neither a shared element placement nor composite quantities, so both
        /// overrides return null whatever details were requested.
        /// </summary>
        public override TElementPlacement? ElementPlacement => null;

        public override TCompositeQuantities? CompositeQuantities => null;
    }
}
