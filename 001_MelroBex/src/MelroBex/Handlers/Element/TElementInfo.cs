using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
	public abstract class TElementInfo
	{
		public TElementInfoHeader Header;

		protected readonly IntPtr intPtr;
		protected readonly DetailsType details;

		internal TElementInfo(IntPtr intPtr, DetailsType details)
		{
			this.intPtr = intPtr;
			this.details = details;
			if (details.HasFlag(DetailsType.Header))
				NativeIterface.ElementInfo_GetHeader(intPtr, out Header);
		}

		internal virtual void Store()
		{
			if (details.HasFlag(DetailsType.Header))
				NativeIterface.ElementInfo_SetHeader(intPtr, Header);
		}

		public abstract TElementPlacement? ElementPlacement { get; }

		public abstract TCompositeQuantities? CompositeQuantities { get; }
	}
}
