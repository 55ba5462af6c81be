/*
 * Zone attributes, quantities, and records that tie a zone to the beams and wall edges around it.
 * The attributes hold the name, room number, category, levels, heights and floor styling. The
 * quantities report areas, perimeters, corner counts and door and window sizes.
 */
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public struct TZoneAttributes
    {
        public TStringId PenId;
        public TLongStringId Name;
        public TStringId RoomNr;
        public TStringId ZoneCategory;
        public double RoomBaseLevel;
        public double RoomHeight;
        public double RoomTopOffset;
        public double FloorThickness;
        public double ReducePercent;
        public TStringId Material;
        public TStringId FloorPen;
        public TStringId FloorBgPen;
        public TStringId FloorFill;
        public TStringId FloorContourPen;
        public TStringId FloorContourLine;
        public TStringId StampGuid;
        /// <summary>
        /// Marshalled as one byte rather than the four-byte default for bool.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool Manual;
    }

    /// <summary>
    /// Links one beam to the zone through two parameters, A and B.
    /// </summary>
    public struct TZoneBeamPart
    {
        public TStringId Beam;
        public double BeamParamA;
        public double BeamParamB;
    }

    public struct TZoneQuantities
    {
        public double Area;
        public double Perimeter;
        public double HolesPerimeter;
        public double WallsPerimeter;
        /// <summary>
        /// The corner fields are integer counts, while the other quantities are doubles.
        /// </summary>
        public int Corners;
        public int ConcaveCorners;
        public double WallsSurface;
        public double DoorsWidth;
        public double DoorsSurface;
        public double WindowsWidth;
        public double WindowsSurface;
        public double NetArea;
        public double NetPerimeter;
        public double Volume;
        public double CalcArea;
    }

    /// <summary>
    /// Links one wall to the zone's polygon edge at the given index, with the wall's two parameters
    /// A and B.
    /// </summary>
    public struct TZoneWallPart
    {
        public TStringId Wall;
        public int PolygonEdge;
        public double WallParamA;
        public double WallParamB;
    }
}
