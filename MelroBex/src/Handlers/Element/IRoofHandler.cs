/*
 * Roof handler contract: list roof ids, delete by id vector, read a TRoofInfo for the chosen
 * sections into the caller's value, and set one.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IRoofHandler : IElementHandlerBase
    {
        IEnumerable<string> ListRoofs();
        void DeleteRoofs(ConstStringVector aIds);
        void GetRoofInfo(DetailsType aDetails, ref TRoofInfo aInfo);
        string SetRoofInfo(DetailsType aDetails, TRoofInfo aInfo);
    }
}
