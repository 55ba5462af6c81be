/*
 * Base for element info wrappers. It keeps the native info pointer and the requested DetailsType,
 * offers an overridable Store step that does nothing here, and requires nullable placement and
 * quantities accessors.
 */
using System;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public abstract class TElementInfo
    {
        protected readonly IntPtr intPtr;
        protected readonly DetailsType details;

        /// <summary>
        /// The constructor is internal, so only this assembly can derive from the class.
        /// </summary>
        internal TElementInfo(IntPtr intPtr, DetailsType details)
        {
            this.intPtr = intPtr;
            this.details = details;
        }

        internal virtual void Store()
        {
        }

        /// <summary>
        /// Nullable, so a derived class may return null here instead of a placement.
        /// </summary>
        public abstract TElementPlacement? ElementPlacement { get; }

        public abstract TCompositeQuantities? CompositeQuantities { get; }
    }
}
