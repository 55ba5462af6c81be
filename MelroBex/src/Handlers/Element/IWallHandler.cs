/*
 * Wall handler contract: list wall ids, delete walls by a read-only id vector, read a ref
 * TWallInfo for the flagged details, and write one back.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IWallHandler : IElementHandlerBase
    {
        IEnumerable<string> ListWalls();
        void DeleteWalls(ConstStringVector aIds);
        void GetWallInfo(DetailsType aDetails, ref TWallInfo aInfo);
        string SetWallInfo(DetailsType aDetails, TWallInfo aInfo);
    }
}
