/*
 * Carries one pointer to relation data; every copy of a placement points at the same relations.
 */
using System;

namespace MelroBex.Handlers.Element.Definitions
{
    public struct TElementPlacement
    {
        private readonly IntPtr intPtrRelations;
    }
}
