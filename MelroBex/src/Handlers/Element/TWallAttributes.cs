/*
 * Wall attributes, placement geometry, measured quantities and the wall shape kind. The placement
 * holds the begin and end points, height, offsets, slant angles, thicknesses and mirroring, next
 * to the common element placement. The quantities report ranges for length, height and thickness.
 */
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TWallAttributes
    {
        public TStringId ContourPenId;
        public TStringId ContourLineId;
        public TStringId ContourPen3d;
        public TStringId BelowViewLinieId;
        public TStructureInfo Structure;
        public TWallType WallType;
        public TBool3 HasDoor;
        public TBool3 HasWindow;
    }

    public struct TWallPlacement
    {
        public TElementPlacement ElementPlacement;
        /// <summary>
        /// Begin and end coordinates give the wall's reference line in plan.
        /// </summary>
        public double BegX;
        public double BegY;
        public double EndX;
        public double EndY;
        public double Height;
        public double OffsetFromOutside;
        public double Offset;
        public double BottomOffset;
        public double TopOffset;
        public double SlantAlpha;
        public double SlantBeta;
        public double Thickness;
        public double Thickness2;
        /// <summary>
        /// One-byte marshalling keeps this bool at a single byte instead of the four-byte default.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool Mirrored;
    }

    public struct TWallQuantities
    {
        public TGrossNet Volume;
        public double Perimeter;
        public double Area;
        /// <summary>
        /// TRange holds Min and Max, so each value here can vary along the wall.
        /// </summary>
        public TRange Length;
        public TRange Height;
        public TRange Thickness;
        public TGrossNet InteriorSurface;
        public TGrossNet ExteriorSurface;
        public double EdgeSurface;
        public double MinOpeningsSize;
        public TCompositeQuantities CompositeQuantities;
    }

    public enum TWallType
    {
        Normal,
        Poly,
        Trapezoid
    }
}
