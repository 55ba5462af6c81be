/*
 * Shell handler contract: list shell ids, delete by a read-only id vector, fill a ref TShellInfo
 * for the flagged details, and write one back.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IShellHandler : IElementHandlerBase
    {
        IEnumerable<string> ListShells();
        void DeleteShells(ConstStringVector aIds);
        void GetShellInfo(DetailsType aDetails, ref TShellInfo aInfo);
        string SetShellInfo(DetailsType aDetails, TShellInfo aInfo);
    }
}
