using System;

namespace MelroBex.Handlers.Element.Definitions
{
	public struct TElementPlacement
	{
		private readonly IntPtr intPtrRelations;
		public void AddRelation(TRelation relation)
		{
			NativeIterface.ElementPlacement_AddRelation(intPtrRelations, relation);
		}
	}
}
