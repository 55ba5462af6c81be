/*
 * Declares COM interop interfaces for the CAD host's automation model, covering only the route
 * Application → Preferences → Files → SupportPath and the menu group collection. Each member is
 * bound by dispatch ID, strings cross as BSTR and objects as interface pointers. The Guid and
 * TypeIdentifier attributes let these declarations be matched to the host's own types by identity.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;

namespace ZWCAD
{
    [ComImport]
    [Guid("EC9231AC-5A17-11E7-B72E-BC5FF42AC839")]
    [TypeIdentifier]
    public interface IZcadApplication
    {
        [DispId(14)]
        ZcadPreferences Preferences
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(14)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

    }


    /// <summary>
    /// DefaultMember marks Item as the default member, so late-bound callers can index the
    /// collection directly.
    /// </summary>
    [ComImport]
    [DefaultMember("Item")]
    [Guid("EC923155-5A17-11E7-B72E-BC5FF42AC839")]
    [TypeIdentifier]
    public interface IZcadMenuGroups : IEnumerable
    {
        /// <summary>
        /// The index is passed as a VARIANT, so it may be a number or a name.
        /// </summary>
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ZcadMenuGroup Item([MarshalAs(UnmanagedType.Struct)][In] object Index);

        /// <summary>
        /// The standard enumerator dispatch ID, with a marshaler that turns the native enumerator
        /// into an IEnumerator so foreach works.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(EnumeratorToEnumVariantMarshaler))]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Loads a menu file given by name; BaseMenu is an optional VARIANT that can be omitted.
        /// </summary>
        [DispId(1610743813)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ZcadMenuGroup Load([MarshalAs(UnmanagedType.BStr)][In] string MenuFileName, [MarshalAs(UnmanagedType.Struct)][In][Optional] object BaseMenu);
    }

    /// <summary>
    /// Adds no members; it exposes the collection under a second interface identity.
    /// </summary>
    [ComImport]
    [Guid("EC923156-5A17-11E7-B72E-BC5FF42AC839")]
    [TypeIdentifier]
    public interface ZcadMenuGroups : IZcadMenuGroups
    {
    }

    [ComImport]
    [Guid("EC923157-5A17-11E7-B72E-BC5FF42AC839")]
    [TypeIdentifier]
    public interface ZcadMenuGroup
    {
        [DispId(3)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Unloads this menu group from the host.
        /// </summary>
        [DispId(1610743816)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Unload();
    }

    [ComImport]
    [Guid("EC9231C0-5A17-11E7-B72E-BC5FF42AC839")]
    [TypeIdentifier]
    public interface ZcadPreferences
    {
        [DispId(2)]
        ZcadPreferencesFiles Files
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport]
    [Guid("EC9231C1-5A17-11E7-B72E-BC5FF42AC839")]
    [TypeIdentifier]
    public interface ZcadPreferencesFiles
    {
        /// <summary>
        /// Only the getter is declared, so the support path can be read but not set through this
        /// interface.
        /// </summary>
        [DispId(2)]
        string SupportPath
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
