/*
 * Object handler contract: list object ids, delete the ids in a vector, fill a TObjectInfo by
 * reference for the flagged sections, and write one back.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IObjectHandler : IElementHandlerBase
    {
        IEnumerable<string> ListObjects();
        void DeleteObjects(ConstStringVector aIds);
        void GetObjectInfo(DetailsType aDetails, ref TObjectInfo aInfo);
        string SetObjectInfo(DetailsType aDetails, TObjectInfo aInfo);
    }
}
