/*
 * Column handler contract with the same four steps: list ids, delete by id vector, fill a
 * TColumnInfo by reference for the given details, and set one.
 */
using System.Collections.Generic;
using MelroBex.Handlers.Element.Definitions;

namespace MelroBex.Handlers.Element
{
    public interface IColumnHandler : IElementHandlerBase
    {
        IEnumerable<string> ListColumns();
        void DeleteColumns(ConstStringVector aIds);
        void GetColumnInfo(DetailsType aDetails, ref TColumnInfo aInfo);
        string SetColumnInfo(DetailsType aDetails, TColumnInfo aInfo);
    }
}
