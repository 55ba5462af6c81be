/*
 * Placement and quantity records for openings, plus the shape codes they use. TOpeningPlacement
 * declares the same seven leading fields as TOpeningPlacementBase, in the same order, and then
 * adds ShapeType and Vertical.
 */
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TOpeningPlacement
    {
        public double Lower;
        public TFixPoint FixPoint;
        public double ObjectLocation;
        public double DirectionX;
        public double DirectionY;
        public double RevealCoreOffset;
        /// <summary>
        /// Marshalled as a single byte rather than the default four-byte Win32 BOOL, so the struct
        /// keeps its one-byte field size across interop.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool DirectionZFollowsWall;
        public TOpeningShapeType ShapeType;
        [MarshalAs(UnmanagedType.I1)] public bool Vertical;
    }

    /// <summary>
    /// Its field order matches the start of TOpeningPlacement, so a change to either struct needs
    /// the same change in the other to keep them aligned.
    /// </summary>
    public struct TOpeningPlacementBase
    {
        public double Lower;
        public TFixPoint FixPoint;
        public double ObjectLocation;
        public double DirectionX;
        public double DirectionY;
        public double RevealCoreOffset;
        [MarshalAs(UnmanagedType.I1)] public bool DirectionZFollowsWall;
    }

    public struct TOpeningQuantitiesBase
    {
        public TGrossNet Surface;
        public TGrossNet Volume;
        public TDimensions RevealSize;
        public TDimensions OppositeSize;
        public TDimensions RevealNominalSize;
        public TDimensions OppositeNominalSize;
        public TDimensionSet SillHeight;
        public TDimensionSet HeadHeight;
        public TCompositeQuantities CompositeQuantities;
    }

    public enum TOpeningShapeType
    {
        /// <summary>
        /// Explicit values pin these codes to 0, 1 and 2.
        /// </summary>
        EOpeningShapeRectangular = 0,
        EOpeningShapeCircular = 1,
        EOpeningShapePolygon = 2
    }
}
