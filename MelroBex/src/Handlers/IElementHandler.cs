/*
 * Entry point for element work. It hands out one handler per element kind, thirteen in all, and
 * also offers generic listing and deletion by TElementType plus raw request handling.
 */
using System;
using System.Collections.Generic;
using MelroBex.Handlers.Element;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers
{
    public interface IElementHandler
    {
        IWallHandler GetWallHandler();
        ISlabHandler GetSlabHandler();
        IRoofHandler GetRoofHandler();
        IShellHandler GetShellHandler();
        IDoorHandler GetDoorHandler();
        IWindowHandler GetWindowHandler();
        ISkylightHandler GetSkylightHandler();
        ILampHandler GetLampHandler();
        IBeamHandler GetBeamHandler();
        IColumnHandler GetColumnHandler();
        IObjectHandler GetObjectHandler();
        IOpeningHandler GetOpeningHandler();
        IZoneHandler GetZoneHandler();
        /// <summary>
        /// Generic forms keyed by TElementType, for callers that do not go through a per-kind
        /// handler.
        /// </summary>
        IEnumerable<string> ListElements(TElementType aType);
        void DeleteElements(TElementType aType, ConstStringVector aIds);
        /// <summary>
        /// Receives the reply callback, the wrapped request and a raw native handler pointer, and
        /// returns a bool.
        /// </summary>
        bool HandleRequest(HTTPRequestCallback cb, HTTPRequest request, IntPtr nativeHandler);
    }
}
