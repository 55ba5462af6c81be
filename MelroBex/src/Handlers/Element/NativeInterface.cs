/*
 * Declares the P/Invoke entry points that read and write native element infos. Each of the
 * thirteen element kinds gets six calls, get and set for its attributes, placement and quantities,
 * and each takes the info pointer first. Getters use out parameters, so callers need no
 * initialized value and the native side fills the struct. Setters pass the struct by value, so the
 * native side receives a copy. Five more calls add column segments and zone relations one item at
 * a time through list or placement pointers.
 */
using System;
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    // ElementInfo.h: accessors of the element infos that the core hands to the element handlers
    internal static class NativeInterface
    {
        /// <summary>
        /// Takes the library name from SolveriaCommon, so changing it there moves every import here
        /// as well.
        /// </summary>
        private const string KDLLImportName = SolveriaCommon.KDLLImportName;

        /// <summary>
        /// Takes a segment list pointer rather than an info pointer, along with one
        /// TColumnSegmentAttributes passed by value.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_AddAttributeSegment(IntPtr aSegments, TColumnSegmentAttributes aSegment);

        /// <summary>
        /// Quantity counterpart of ColumnInfo_AddAttributeSegment, with the same kind of list
        /// pointer as its first argument.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_AddQuantitySegment(IntPtr aSegments, TColumnSegmentQuantity aSegment);

        /// <summary>
        /// The id goes as a TStringId whose 64-byte array marshals inline, so its text must fit in
        /// 63 UTF-8 bytes plus the zero that StringIdHelper.Set keeps.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ZonePlacement_AddRelatedElement(IntPtr aPlacement, TElementType aType, TStringId aId);

        /// <summary>
        /// Adds a wall part relation to a zone placement pointer, not to the zone info itself.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ZonePlacement_AddRelatedWallPart(IntPtr aPlacement, TZoneWallPart aPart);

        /// <summary>
        /// Beam counterpart of ZonePlacement_AddRelatedWallPart, taking one TZoneBeamPart by value.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ZonePlacement_AddRelatedBeamPart(IntPtr aPlacement, TZoneBeamPart aPart);

        // WallInfo
        [DllImport(KDLLImportName)]
        internal static extern void WallInfo_GetAttributes(IntPtr aInfo, out TWallAttributes aAttributes);

        /// <summary>
        /// Takes the same TWallAttributes that WallInfo_GetAttributes returns, so a value can be
        /// read, edited and written back with no conversion.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void WallInfo_SetAttributes(IntPtr aInfo, TWallAttributes aAttributes);

        /// <summary>
        /// TWallPlacement, like TWallAttributes and TWallQuantities, appears only in the WallInfo
        /// calls.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void WallInfo_GetPlacement(IntPtr aInfo, out TWallPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void WallInfo_SetPlacement(IntPtr aInfo, TWallPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void WallInfo_GetQuantities(IntPtr aInfo, out TWallQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void WallInfo_SetQuantities(IntPtr aInfo, TWallQuantities aQuantities);

        // SlabInfo
        [DllImport(KDLLImportName)]
        internal static extern void SlabInfo_GetAttributes(IntPtr aInfo, out TSlabAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void SlabInfo_SetAttributes(IntPtr aInfo, TSlabAttributes aAttributes);

        /// <summary>
        /// Slab placement has its own TSlabPlacement, unlike the shared quantities type.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void SlabInfo_GetPlacement(IntPtr aInfo, out TSlabPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void SlabInfo_SetPlacement(IntPtr aInfo, TSlabPlacement aPlacement);

        /// <summary>
        /// THorizontalStructureQuantities is shared with the RoofInfo and ShellInfo calls, so one
        /// quantities value fits all three kinds.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void SlabInfo_GetQuantities(IntPtr aInfo, out THorizontalStructureQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void SlabInfo_SetQuantities(IntPtr aInfo, THorizontalStructureQuantities aQuantities);

        // RoofInfo
        [DllImport(KDLLImportName)]
        internal static extern void RoofInfo_GetAttributes(IntPtr aInfo, out TRoofAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void RoofInfo_SetAttributes(IntPtr aInfo, TRoofAttributes aAttributes);

        /// <summary>
        /// TRoofPlacement, like TRoofAttributes, belongs to roofs alone.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void RoofInfo_GetPlacement(IntPtr aInfo, out TRoofPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void RoofInfo_SetPlacement(IntPtr aInfo, TRoofPlacement aPlacement);

        /// <summary>
        /// Same quantities struct as slabs and shells.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void RoofInfo_GetQuantities(IntPtr aInfo, out THorizontalStructureQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void RoofInfo_SetQuantities(IntPtr aInfo, THorizontalStructureQuantities aQuantities);

        // ShellInfo
        [DllImport(KDLLImportName)]
        internal static extern void ShellInfo_GetAttributes(IntPtr aInfo, out TShellAttributes aAttributes);

        /// <summary>
        /// The shell calls mirror the slab and roof calls and differ only in their attribute and
        /// placement types.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ShellInfo_SetAttributes(IntPtr aInfo, TShellAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void ShellInfo_GetPlacement(IntPtr aInfo, out TShellPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ShellInfo_SetPlacement(IntPtr aInfo, TShellPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ShellInfo_GetQuantities(IntPtr aInfo, out THorizontalStructureQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void ShellInfo_SetQuantities(IntPtr aInfo, THorizontalStructureQuantities aQuantities);

        // DoorInfo
        [DllImport(KDLLImportName)]
        internal static extern void DoorInfo_GetAttributes(IntPtr aInfo, out TOpeningAttributes aAttributes);

        /// <summary>
        /// Doors share TOpeningAttributes, TOpeningPlacement and TOpeningQuantitiesBase with the
        /// window and generic opening calls.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void DoorInfo_SetAttributes(IntPtr aInfo, TOpeningAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void DoorInfo_GetPlacement(IntPtr aInfo, out TOpeningPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void DoorInfo_SetPlacement(IntPtr aInfo, TOpeningPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void DoorInfo_GetQuantities(IntPtr aInfo, out TOpeningQuantitiesBase aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void DoorInfo_SetQuantities(IntPtr aInfo, TOpeningQuantitiesBase aQuantities);

        // WindowInfo
        [DllImport(KDLLImportName)]
        internal static extern void WindowInfo_GetAttributes(IntPtr aInfo, out TOpeningAttributes aAttributes);

        /// <summary>
        /// The signatures match the DoorInfo calls, so only the entry point name tells door and
        /// window access apart.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void WindowInfo_SetAttributes(IntPtr aInfo, TOpeningAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void WindowInfo_GetPlacement(IntPtr aInfo, out TOpeningPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void WindowInfo_SetPlacement(IntPtr aInfo, TOpeningPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void WindowInfo_GetQuantities(IntPtr aInfo, out TOpeningQuantitiesBase aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void WindowInfo_SetQuantities(IntPtr aInfo, TOpeningQuantitiesBase aQuantities);

        // SkylightInfo
        [DllImport(KDLLImportName)]
        internal static extern void SkylightInfo_GetAttributes(IntPtr aInfo, out TSkylightAttributes aAttributes);

        /// <summary>
        /// Unlike doors and windows, skylights have their own attribute, placement and quantities
        /// structs.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void SkylightInfo_SetAttributes(IntPtr aInfo, TSkylightAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void SkylightInfo_GetPlacement(IntPtr aInfo, out TSkylightPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void SkylightInfo_SetPlacement(IntPtr aInfo, TSkylightPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void SkylightInfo_GetQuantities(IntPtr aInfo, out TSkylightQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void SkylightInfo_SetQuantities(IntPtr aInfo, TSkylightQuantities aQuantities);

        // LampInfo
        [DllImport(KDLLImportName)]
        internal static extern void LampInfo_GetAttributes(IntPtr aInfo, out TLampAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void LampInfo_SetAttributes(IntPtr aInfo, TLampAttributes aAttributes);

        /// <summary>
        /// TLampPlacement wraps a TElementPlacement that holds only a pointer, so this copies the
        /// pointer and not the relations behind it.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void LampInfo_GetPlacement(IntPtr aInfo, out TLampPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void LampInfo_SetPlacement(IntPtr aInfo, TLampPlacement aPlacement);

        /// <summary>
        /// Lamps report quantities as TObjectQuantities, the same struct the ObjectInfo calls use.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void LampInfo_GetQuantities(IntPtr aInfo, out TObjectQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void LampInfo_SetQuantities(IntPtr aInfo, TObjectQuantities aQuantities);

        // BeamInfo
        [DllImport(KDLLImportName)]
        internal static extern void BeamInfo_GetAttributes(IntPtr aInfo, out TBeamAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void BeamInfo_SetAttributes(IntPtr aInfo, TBeamAttributes aAttributes);

        /// <summary>
        /// TBeamPlacement and TBeamQuantities each wrap one pointer-holding struct, so reading them
        /// yields pointers into native data rather than copies of that data.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void BeamInfo_GetPlacement(IntPtr aInfo, out TBeamPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void BeamInfo_SetPlacement(IntPtr aInfo, TBeamPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void BeamInfo_GetQuantities(IntPtr aInfo, out TBeamQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void BeamInfo_SetQuantities(IntPtr aInfo, TBeamQuantities aQuantities);

        // ColumnInfo
        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_GetAttributes(IntPtr aInfo, out TColumnAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_SetAttributes(IntPtr aInfo, TColumnAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_GetPlacement(IntPtr aInfo, out TColumnPlacement aPlacement);

        /// <summary>
        /// Column placement wraps TElementPlacement; the segment calls at the top take list
        /// pointers instead of this info pointer.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_SetPlacement(IntPtr aInfo, TColumnPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_GetQuantities(IntPtr aInfo, out TColumnQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void ColumnInfo_SetQuantities(IntPtr aInfo, TColumnQuantities aQuantities);

        // ObjectInfo
        [DllImport(KDLLImportName)]
        internal static extern void ObjectInfo_GetAttributes(IntPtr aInfo, out TObjectAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void ObjectInfo_SetAttributes(IntPtr aInfo, TObjectAttributes aAttributes);

        /// <summary>
        /// TObjectPlacement wraps the same TElementPlacement used by beams, columns and lamps.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ObjectInfo_GetPlacement(IntPtr aInfo, out TObjectPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ObjectInfo_SetPlacement(IntPtr aInfo, TObjectPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ObjectInfo_GetQuantities(IntPtr aInfo, out TObjectQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void ObjectInfo_SetQuantities(IntPtr aInfo, TObjectQuantities aQuantities);

        // OpeningInfo
        [DllImport(KDLLImportName)]
        internal static extern void OpeningInfo_GetAttributes(IntPtr aInfo, out TOpeningAttributes aAttributes);

        /// <summary>
        /// The generic opening calls reuse the door and window structs, so the compiler accepts a
        /// door placement passed to OpeningInfo_SetPlacement.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void OpeningInfo_SetAttributes(IntPtr aInfo, TOpeningAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void OpeningInfo_GetPlacement(IntPtr aInfo, out TOpeningPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void OpeningInfo_SetPlacement(IntPtr aInfo, TOpeningPlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void OpeningInfo_GetQuantities(IntPtr aInfo, out TOpeningQuantitiesBase aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void OpeningInfo_SetQuantities(IntPtr aInfo, TOpeningQuantitiesBase aQuantities);

        // ZoneInfo
        [DllImport(KDLLImportName)]
        internal static extern void ZoneInfo_GetAttributes(IntPtr aInfo, out TZoneAttributes aAttributes);

        [DllImport(KDLLImportName)]
        internal static extern void ZoneInfo_SetAttributes(IntPtr aInfo, TZoneAttributes aAttributes);

        /// <summary>
        /// TZonePlacement is read and written here as a whole; single relations go through the
        /// ZonePlacement calls, which take a placement pointer instead of the info pointer.
        /// </summary>
        [DllImport(KDLLImportName)]
        internal static extern void ZoneInfo_GetPlacement(IntPtr aInfo, out TZonePlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ZoneInfo_SetPlacement(IntPtr aInfo, TZonePlacement aPlacement);

        [DllImport(KDLLImportName)]
        internal static extern void ZoneInfo_GetQuantities(IntPtr aInfo, out TZoneQuantities aQuantities);

        [DllImport(KDLLImportName)]
        internal static extern void ZoneInfo_SetQuantities(IntPtr aInfo, TZoneQuantities aQuantities);
    }
}
