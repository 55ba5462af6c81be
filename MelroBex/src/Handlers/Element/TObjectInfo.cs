/*
 * Wraps a native object info handle. It reads attributes, placement and quantities through
 * NativeInterface only for the parts selected in details. Store writes those same parts back after
 * the base class has stored its data.
 */
using System;
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	/// <summary>
	/// Fields are laid out in declaration order for marshalling, so reordering or inserting fields
	/// changes what native code reads.
	/// </summary>
	public struct TObjectAttributes {

		public TStringId		MaterialId;
		public TStringId		Pen;
		public TStringId		LineType;
		
		public TLongStringId	ObjectId;
		public TLongStringId	ObjectTypeId;

		/// <summary>
		/// Stored inline as exactly 256 bytes so the struct has a fixed marshalled size. Read and
		/// write the text only through ObjectDocument, which converts it via StringIdHelper.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		private byte[]			ObjectDocumentData;
		public	string			ObjectDocument {
			get { return StringIdHelper.ToString(ObjectDocumentData); }
			set { StringIdHelper.Set(ref ObjectDocumentData, value); }
		}

		public TBool3			Placeable;
		public TBool3			Template;
		public TBool3			MissingDef;
		public TObjectParameters ObjectParameters;
	}

	public class TObjectInfo : TElementInfo {

		public TObjectAttributes		Attributes;
		public TObjectPlacement			Placement;
		public TObjectQuantities		Quantities;

		internal TObjectInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.ObjectInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.ObjectInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.ObjectInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.ObjectInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.ObjectInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.ObjectInfo_SetQuantities(intPtr, Quantities);
			}
		}

        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
