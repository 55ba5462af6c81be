/*
 * Door handler contract: enumerate door ids, delete a batch of ids, fill the caller's TDoorInfo
 * for the chosen DetailsType, and store one, returning a string.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IDoorHandler : IElementHandlerBase
    {
        IEnumerable<string> ListDoors();
        void DeleteDoors(ConstStringVector aIds);
        void GetDoorInfo(DetailsType aDetails, ref TDoorInfo aInfo);
        string SetDoorInfo(DetailsType aDetails, TDoorInfo aInfo);
    }
}
