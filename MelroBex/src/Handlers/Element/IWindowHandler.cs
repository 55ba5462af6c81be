/*
 * Window handler contract: list window ids, delete by id vector, fill a TWindowInfo by reference
 * for the requested sections, and store one, returning a string.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IWindowHandler : IElementHandlerBase
    {
        IEnumerable<string> ListWindows();
        void DeleteWindows(ConstStringVector aIds);
        void GetWindowInfo(DetailsType aDetails, ref TWindowInfo aInfo);
        string SetWindowInfo(DetailsType aDetails, TWindowInfo aInfo);
    }
}
