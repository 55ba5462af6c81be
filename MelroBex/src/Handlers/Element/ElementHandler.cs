/*
 * Gives element handlers a do-nothing base. Every sub-handler getter returns null, ListElements
 * yields an empty list, DeleteElements does nothing, and HandleRequest returns false, so
 * subclasses override only what they support. DefaultRequestHandle is the one non-virtual step: it
 * passes the request to native default handling and then completes the callback.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element {
	public class ElementHandler : IElementHandler {

        /// <summary>
        /// Null means this handler has no wall handler to offer, and every getter below follows the
        /// same rule.
        /// </summary>
        public virtual IWallHandler GetWallHandler() {
            return null;
        }

        public virtual ISlabHandler GetSlabHandler() {
            return null;
        }

        public virtual IShellHandler GetShellHandler() {
            return null;
        }

        public virtual IWindowHandler GetWindowHandler() {
            return null;
        }

        public virtual IDoorHandler GetDoorHandler() {
            return null;
        }

        public virtual ISkylightHandler GetSkylightHandler() {
            return null;
        }

        public virtual ILampHandler GetLampHandler() {
            return null;
        }

        public virtual IRoofHandler GetRoofHandler() {
            return null;
        }

        public virtual IObjectHandler GetObjectHandler() {
            return null;
        }

        public virtual IColumnHandler GetColumnHandler() {
            return null;
        }

        public virtual IBeamHandler GetBeamHandler() {
            return null;
        }

        public virtual IOpeningHandler GetOpeningHandler() {
            return null;
        }

        public virtual IZoneHandler GetZoneHandler() {
            return null;
        }

        /// <summary>
        /// Returns a new empty list rather than null, so callers can enumerate it without a null
        /// check.
        /// </summary>
        public virtual IEnumerable<string> ListElements(TElementType type) {
            return new List<string>();
        }

        public virtual void DeleteElements(TElementType type, ConstStringVector ids) {
        }

        public virtual bool HandleRequest (HTTPRequestCallback cb, HTTPRequest request, IntPtr nativeHandler) {
			return false;
		}

        /// <summary>
        /// The using block disposes cb even if the native call throws, but Completed runs only
        /// after that call returns. The response is always 200 OK with two empty strings.
        /// </summary>
        public void DefaultRequestHandle(HTTPRequestCallback cb, HTTPRequest request, IntPtr nativeHandler) {
			using (cb) {
                SolveriaCommon.ElementHandler_DefaultRequestHandle(nativeHandler, request.m_hdl);
                cb.Completed(HttpStatusCode.OK, "", "");
			}
		}
	}
}
