/*
 * Lamp handler contract: list lamp ids, delete by a read-only id vector, read into a ref TLampInfo
 * limited by DetailsType, and set one from a TLampInfo.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface ILampHandler : IElementHandlerBase
    {
        IEnumerable<string> ListLamps();
        void DeleteLamps(ConstStringVector aIds);
        void GetLampInfo(DetailsType aDetails, ref TLampInfo aInfo);
        string SetLampInfo(DetailsType aDetails, TLampInfo aInfo);
    }
}
