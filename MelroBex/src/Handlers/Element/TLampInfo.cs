/*
 * Wraps a native lamp info handle. The lamp attribute struct mirrors the object attributes with a
 * light colour added. TLampInfo copies attributes, placement and quantities in from native code
 * when details selects each, and writes the same parts back in Store.
 */
using System;
using System.Runtime.InteropServices;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {

	public struct TLampAttributes {

		public TStringId		MaterialId;
		public TStringId		Pen;
		public TStringId		LineType;
		
		public TLongStringId	ObjectId;
		public TLongStringId	ObjectTypeId;

		/// <summary>
		/// The document text is kept as a fixed 256-byte inline buffer, so the struct keeps a fixed
		/// marshalled size. ObjectDocument converts it through StringIdHelper.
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
		
		/// <summary>
		/// The fields above are the same ten as TObjectAttributes, in the same order. Since field
		/// order defines the marshalled layout, any new field must keep that order in step with
		/// native code.
		/// </summary>
		public TColorStruct		LightColour;
	}

	public class TLampInfo : TElementInfo {

		public TLampAttributes		Attributes;
		public TLampPlacement			Placement;
		public TObjectQuantities		Quantities;

		internal TLampInfo(IntPtr intPtr, DetailsType details) : base(intPtr, details) {
			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.LampInfo_GetAttributes(intPtr, out Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.LampInfo_GetPlacement(intPtr, out Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.LampInfo_GetQuantities(intPtr, out Quantities);
			}
		}

        internal override void Store() {
			base.Store();

			if (details.HasFlag(DetailsType.Attributes)) {
				NativeInterface.LampInfo_SetAttributes(intPtr, Attributes);
			}
			if (details.HasFlag(DetailsType.Placement)) {
				NativeInterface.LampInfo_SetPlacement(intPtr, Placement);
			}
			if (details.HasFlag(DetailsType.Quantities)) {
				NativeInterface.LampInfo_SetQuantities(intPtr, Quantities);
			}
		}

        public override TElementPlacement? ElementPlacement => Placement.ElementPlacement;

        public override TCompositeQuantities? CompositeQuantities => Quantities.CompositeQuantities;
    }
}
