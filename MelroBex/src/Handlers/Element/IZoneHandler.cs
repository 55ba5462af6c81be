/*
 * Zone handler contract: list zone ids, delete by a read-only id vector, fill a ref TZoneInfo for
 * the chosen details, and set one from a TZoneInfo.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IZoneHandler : IElementHandlerBase
    {
        IEnumerable<string> ListZones();
        void DeleteZones(ConstStringVector aIds);
        void GetZoneInfo(DetailsType aDetails, ref TZoneInfo aInfo);
        string SetZoneInfo(DetailsType aDetails, TZoneInfo aInfo);
    }
}
