/*
 * Skylight handler contract: list skylight ids, delete those named in the id vector, fill a
 * TSkylightInfo by reference for the requested sections, and store one.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface ISkylightHandler : IElementHandlerBase
    {
        IEnumerable<string> ListSkylights();
        void DeleteSkylights(ConstStringVector aIds);
        void GetSkylightInfo(DetailsType aDetails, ref TSkylightInfo aInfo);
        string SetSkylightInfo(DetailsType aDetails, TSkylightInfo aInfo);
    }
}
