/*
 * Slab handler contract: list slab ids, delete by a read-only id vector, fill the caller's
 * TSlabInfo for the chosen DetailsType, and set one.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface ISlabHandler : IElementHandlerBase
    {
        IEnumerable<string> ListSlabs();
        void DeleteSlabs(ConstStringVector aIds);
        void GetSlabInfo(DetailsType aDetails, ref TSlabInfo aInfo);
        string SetSlabInfo(DetailsType aDetails, TSlabInfo aInfo);
    }
}
