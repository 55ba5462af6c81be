/*
 * Opening handler contract: list opening ids, delete openings by a read-only id vector, fill a ref
 * TOpeningInfo for the requested details, and store a TOpeningInfo.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IOpeningHandler : IElementHandlerBase
    {
        IEnumerable<string> ListOpenings();
        void DeleteOpenings(ConstStringVector aIds);
        void GetOpeningInfo(DetailsType aDetails, ref TOpeningInfo aInfo);
        string SetOpeningInfo(DetailsType aDetails, TOpeningInfo aInfo);
    }
}
