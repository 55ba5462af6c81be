/*
 * Contract for beam handlers: list beam ids, delete beams named in a read-only id vector, fill a
 * caller's TBeamInfo for the requested details, and write one back.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IBeamHandler : IElementHandlerBase
    {
        IEnumerable<string> ListBeams();
        void DeleteBeams(ConstStringVector aIds);
        void GetBeamInfo(DetailsType aDetails, ref TBeamInfo aInfo);
        string SetBeamInfo(DetailsType aDetails, TBeamInfo aInfo);
    }
}
