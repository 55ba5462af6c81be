/*
 * Holds column data read from and written to a native handle. Segments in the attribute and
 * quantity structs are added through native calls rather than kept in C#. TColumnInfo loads and
 * stores only the parts named in details, after the base class.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {
	/// <summary>
	/// Field order sets the sequential layout used for marshalling, so it must stay in step with
	/// the native structure.
	/// </summary>
	public struct TColumnAttributes {

		public TStringId	CorePenId;
		public TStringId	VeneerLinePenId;

		/// <summary>
		/// No C# code assigns this field; it is set only when native code fills the struct, and
		/// AddSegment hands it to native code with each new segment.
		/// </summary>
		private readonly IntPtr	intPtrSegments;
		public void AddSegment(TColumnSegmentAttributes segment) {
			NativeInterface.ColumnInfo_AddAttributeSegment(intPtrSegments, segment);
		}
	}

	public struct TColumnQuantities {

		public TColumnSegmentQuantity	Total;
		public double	Perimeter;
		
		private readonly IntPtr	intPtrSegments;
		public TCompositeQuantities CompositeQuantities;
		public void AddSegment(TColumnSegmentQuantity segmentQuantity) {
			NativeInterface.ColumnInfo_AddQuantitySegment(intPtrSegments, segmentQuantity);
		}
	}

	public class TColumnInfo : TElementInfo {

		public TColumnAttributes	Attributes;
		public TColumnPlacement		Placement;
		public TColumnQuantities	Quantities;

		internal TColumnInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.ColumnInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.ColumnInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.ColumnInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.ColumnInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.ColumnInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.ColumnInfo_SetQuantities(intPtr, Quantities);
			}
		}

        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
