/*
 * Plain value types and enums that describe building elements: an identity header, dimension and
 * quantity records, relation and structure descriptors, and codes for operations, parameter kinds
 * and renovation states. Structs marked Sequential with Pack = 1 keep their declared field order
 * with no padding bytes, so their size and offsets stay fixed when marshalled. Structs without
 * that attribute use the default alignment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MelroBex.Handlers.Element.Definitions
{
    /// <summary>
    /// Nominal, Reveal and Opposite values of one measurement, packed back to back as three
    /// doubles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDimensionSet
    {
        public double Nominal;
        public double Reveal;
        public double Opposite;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TDimensions
    {
        public double Height;
        public double Width;
    }

    /// <summary>
    /// Carries no StructLayout attribute, so unlike the packed structs its fields may be padded to
    /// their natural alignment.
    /// </summary>
    public struct TElementInfoHeader
    {
        public TStringId Id;
        public TElementType Type;
        public TStringId GroupId;
        public TStringId HotlinkId;
        public int FloorIndex;
        public int LayerId;
        public TRenovationStatus RenovationStatus;
        public TStringId RenovationFilterId;
        public TTeamInfo TeamInfo;
    }

    /// <summary>
    /// Each value is a distinct bit, so a set of operations can be OR'd into one value; for
    /// example, List | Get | Modify gives 0x7, and a check for Delete masks with 0x10.
    /// </summary>
    public enum TElementOperation
    {
        List = 0x1,
        Get = 0x2,
        Modify = 0x4,
        Create = 0x8,
        Delete = 0x10,
        ESyncPosition = 0x20
    }

    public enum TElementType
    {
        /// <summary>
        /// Zero means no known type, which is also the value of a default TElementType.
        /// </summary>
        Unknown = 0,
        Wall,                               // 1
        Slab,                               // 2
        Column,                             // 3
        Beam,                               // 4
        Roof,                               // 5
        Shell,                              // 6
        Door,                               // 7
        Window,                             // 8
        Skylight,                           // 9
        Lamp,                               // 10
        Object,                             // 11
        Opening,                            // 12
        Mesh,                               // 13
        Morph,                              // 14
        CurtainWall,                        // 15
        Stair,                              // 16
        Railing,                            // 17
        /// <summary>
        /// Equals 18, the number of members before it counting Unknown, so it can size arrays
        /// indexed by element type.
        /// </summary>
        ElementsCount                       // 18
    }

    public enum TExtrusionType
    {
        Rectangular,
        Circular
    }

    public enum TFixPoint
    {
        EFixPointBegin,
        EFixPointCenter,
        EFixPointEnd
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TGrossNet
    {
        public double Net;
        public double Gross;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct THorizontalStructureQuantities
    {
        public TGrossNet Volume;
        public double Perimeter;
        public double Area;
        public double Thickness;
        public TGrossNet TopSurface;
        public TGrossNet BottomSurface;
        public TGrossNet EdgeSurface;
        public double MinOpeningsSize;
        public TCompositeQuantities CompositeQuantities;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TLayerQuantity
    {
        public double Volume;
        public double Surface;
        public TStringId BuildingMaterialId;
        public int Component;
    }

    internal struct TLibraryArrayParameterInfo
    {
        public int Dimension1;
        public int Dimension2;
        public int StorageOffset;
    }

    /// <summary>
    /// The low bits give the scalar kind and 0x100 marks an array; for example, NumericArray 0x101
    /// is Array | Numeric, so masking with 0xFF gives the element kind of an array type.
    /// </summary>
    public enum TLibraryParameterType
    {
        Numeric = 0x1,
        String = 0x2,
        Bool = 0x4,
        Array = 0x100,
        NumericArray = 0x101,
        StringArray = 0x102,
        BoolArray = 0x104
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TRange
    {
        public double Min;
        public double Max;
    }

    public struct TRelation
    {
        public TRelationType Type;
        public TStringId SiblingId;
    }

    public enum TRelationType
    {
        Begin,
        End,
        ReferenceLine,
        ReferenceLineEndpoints,
        Intersection
    }

    /// <summary>
    /// New, Existing and Demolished take 0, 1 and 2, while Undefined is set apart at -1.
    /// </summary>
    public enum TRenovationStatus
    {
        New,
        Existing,
        Demolished,
        Undefined = -1
    }

    public struct TStructureInfo
    {
        public TStructureType StructureType;
        public TStringId StructureId;
    }

    public enum TStructureType
    {
        Basic,
        Composite,
        Profile
    }

    public struct TTeamInfo
    {
        public TStringId TeamOwner;
        public TStringId TeamLock;
    }
}
