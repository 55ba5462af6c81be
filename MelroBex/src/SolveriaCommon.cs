/*
 * Declares the managed half of a native interface: static extern imports that create, drive and
 * delete native objects known only by IntPtr, plus delegate types and callback tables through
 * which native code calls back into managed code. AddonBase_Create and the AddonBase_Register*
 * imports take delegates for dialogs, credentials, files, status, attributes, elements and custom
 * data, and native code calls them later. Some of these callbacks receive int ids of the same
 * shape the CompleteCallback_* and CompleteHTTPRequest imports take. Each Create result must be
 * paired with its Delete, and each delegate handed over must stay referenced while it may be
 * called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using MelroBex.Handlers;

namespace MelroBex
{
    /// <summary>
    /// Holds no instance state. Every import is static and every other member is a nested type, and
    /// the class is internal, so only this assembly can reach any of it.
    /// </summary>
    internal class SolveriaCommon
    {
		/// <summary>
		/// Every import below names this one module, so renaming the native library means changing
		/// only this value. The runtime may add the platform's library extension when probing,
		/// which is why the value carries none.
		/// </summary>
		internal const string KDLLImportName = "SolveRia_Common";

		// AddonBase.h
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr AddonBase_Create(
			[MarshalAs(UnmanagedType.I1)] bool aExecuteRequestsInMainThread,
			[MarshalAs(UnmanagedType.I1)] bool aProcessDownloadInMainThread,
			int aPeriodicCheckIntervalS,
			BTVersion aVersion,
			AddonBaseCB_ProcessCompleted aProcessCompleted,
			AddonBaseCB_GetCredentialsForRealm aGetCredentialsForRealm,
			AddonBaseCB_ProcessFilesOfDirectory aProcessFilesOfDirectory,
			AddonBaseCB_HandleCustomUserMessage aHandleCustomUserMessage,
			AddonBaseCB_Finished aFinishedCallback,
			AddonBaseCB_InitProgressWindow aInitProgressWindow,
			AddonBaseCB_ShowApproval aShowApproval,
			AddonBaseCB_ShowAlert aShowAlert,
			AddonBaseCB_ShowWarning aShowWarning,
			AddonBaseCB_DoEvents aDoEvents,
			AddonBaseCB_UndoableOperation aOp
		);

		/// <summary>
		/// Releases the object AddonBase_Create returned. The delegates passed to Create become
		/// native function pointers, and those pointers do not keep the managed delegates alive.
		/// The delegates must therefore stay referenced from managed fields at least until this
		/// call, because a collected delegate that native code calls fails unpredictably.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_Delete(System.IntPtr aAddon);

		/// <summary>
		/// The three LPStr arguments are converted from UTF-16 to the system's narrow encoding (the
		/// ANSI code page on Windows), so characters outside it may not survive. aAddonServerWindow
		/// is passed as a raw handle, and aHideOnClose goes out as a one-byte C++ bool because of
		/// the I1 marshaling.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_InitAddon(
			System.IntPtr aAddon,
			System.IntPtr aAddonServerWindow,
			[MarshalAs(UnmanagedType.LPStr)] string aAddonSoftware,
			[MarshalAs(UnmanagedType.LPStr)] string aBrand,
			[MarshalAs(UnmanagedType.LPStr)] string aServerAddress,
			[MarshalAs(UnmanagedType.I1)] bool aHideOnClose
		);

		/// <summary>
		/// The defaults 24000 and 100 are C# optional-parameter values compiled into each call
		/// site. Native code always receives two explicit ints, so changing these defaults takes
		/// effect only after the callers are recompiled.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_InitServer(
			System.IntPtr aAddon,
			int aPort = 24000,
			int aPortRange = 100
		);

		/// <summary>
		/// Here a command is named by an int, while AddonBase_ExecuteAddonCustomCommand below names
		/// it with a wide string; they are two separate native entry points.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ExecuteAddonCommand(
			System.IntPtr aAddon,
			int aCommandID
		);

		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ExecuteAddonCustomCommand(
			 System.IntPtr aAddon,
			 [MarshalAs(UnmanagedType.LPWStr)] string aCommandID
		);

		/// <summary>
		/// The title is an int and only the text is a UTF-16 string. The AddonBaseCB_ShowAlert
		/// callback, by contrast, receives both text and title as strings.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ShowAlert(
			System.IntPtr aAddon,
			int aTitle,
			[MarshalAs(UnmanagedType.LPWStr)] string aText
		);

		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ShowWarning(
			System.IntPtr aAddon,
			[MarshalAs(UnmanagedType.LPWStr)] string aText
		);

		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ShowCefWindow(System.IntPtr aAddon);
		
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_CloseCefWindow(System.IntPtr aAddon);

		/// <summary>
		/// Unlike most string arguments in this class, the URL goes out as a narrow LPStr, so it is
		/// converted from UTF-16 before the call.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_TestNetworkConnectivity(
			System.IntPtr aAddon,
			[MarshalAs(UnmanagedType.LPStr)] string aURL
		);

		/// <summary>
		/// aData is forwarded as an opaque pointer that the marshaler does not touch, so the memory
		/// behind it must stay valid for as long as the native call uses it.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_SelectionChanged(
			System.IntPtr aAddon,
			System.IntPtr aData
		);

		/// <summary>
		/// Leaving the argument out sends true as a one-byte bool.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ProjectSettingsChanged(
			 System.IntPtr aAddon,
			 [MarshalAs(UnmanagedType.I1)] bool aPossibly = true
		);

		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ProjectOpened(System.IntPtr aAddon);
		
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_ProjectClosed(System.IntPtr aAddon);

		/// <summary>
		/// For a BStr return, the marshaler copies the returned BSTR into a managed string and then
		/// frees it with SysFreeString. Native code must therefore allocate it as a BSTR, and a
		/// null BSTR becomes a null string. The same rule holds for every BStr return below.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string AddonBase_GetUID(System.IntPtr aAddon);

		/// <summary>
		/// Path and progress title go out as wide strings and aDeleteInputFile as a one-byte bool.
		/// The result arrives as a BSTR under the rule described at AddonBase_GetUID.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string AddonBase_DecorateIfcExport(
			System.IntPtr aAddon,
			[MarshalAs(UnmanagedType.LPWStr)] string aPath,
			[MarshalAs(UnmanagedType.LPWStr)] string aProgressTitle,
			[MarshalAs(UnmanagedType.I1)] bool aDeleteInputFile
		);

		/// <summary>
		/// Delegates are passed by position as function pointers, so the order of these six must
		/// match the native parameter order exactly. Like the delegates given to AddonBase_Create,
		/// they must outlive every native call into them.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_RegisterStatusHandler(
			System.IntPtr aAddon,
			StatusHandler_DoGetSelection aGetSelection,
			StatusHandler_DoSetSelection aSetSelection,
			StatusHandler_DoGetPens aGetPens,
			StatusHandler_DoGetAddonInfo aGetAddonInfo,
			StatusHandler_DoGetLocalizationInfo aGetLocalizationInfo,
			StatusHandler_ReloadLocalizations aReloadLocalizations
		);

		/// <summary>
		/// Two of these callbacks, HandleAttribute and HandleAttributes, return JSON through a
		/// by-ref BSTR. HandleSetAttribute instead receives its JSON as a plain wide string.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_RegisterAttributeHandler(
			System.IntPtr aAddon,
			AttributeHandler_HandleAttribute aHandleAttribute,
			AttributeHandler_HandleSetAttribute aHandleSetAttribute,
			AttributeHandler_HandleAttributes aHandleAttributes,
			AttributeHandler_GetSupportedAttributes aGetSupportedAttributes,
			AttributeHandler_GetAttributeUserData aGetAttributeUserData,
			AttributeHandler_SetAttributeUserData aSetAttributeUserData
		);

		/// <summary>
		/// Sixteen delegates are passed here: list, delete, thirteen per-element getters that fill
		/// callback tables through out parameters, and one general request handler. The tables
		/// those getters fill hold further delegates, and those fall under the same keep-alive rule
		/// as the ones passed here.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_RegisterElementHandler(
			System.IntPtr aAddon,
			ElementHandler_ListElements aListElements,
			ElementHandler_DeleteElements aDeleteElements,
			ElementHandler_GetWallHandler aWallCB,
			ElementHandler_GetSlabHandler aSlabCB,
			ElementHandler_GetRoofHandler aRoofCB,
			ElementHandler_GetShellHandler aShellCB,
			ElementHandler_GetDoorHandler aDoorCB,
			ElementHandler_GetWindowHandler aWindowCB,
			ElementHandler_GetSkylightHandler aSkylightCB,
			ElementHandler_GetLampHandler aLampCB,
			ElementHandler_GetBeamHandler aBeamCB,
			ElementHandler_GetColumnHandler aColumnCB,
			ElementHandler_GetObjectHandler aObjectCB,
			ElementHandler_GetOpeningHandler aOpeningCB,
			ElementHandler_GetZoneHandler aZoneCB,
			ElementHandler_HandleRequest aRequestCB
		);


		/// <summary>
		/// Takes handler and request pointers of the same types that ElementHandler_HandleRequest
		/// receives. A managed request handler can therefore pass a request on to this native
		/// default.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void ElementHandler_DefaultRequestHandle(
			System.IntPtr handler,
			System.IntPtr request
		);

		/// <summary>
		/// Neither custom-data callback reads native memory directly. Each receives its payload
		/// already copied into a managed array whose size comes from aDataLength.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void AddonBase_RegisterCustomDataHandler(
			System.IntPtr aAddon,
			CustomDataHandler_HandleProjectData aHandleProjectData,
			CustomDataHandler_HandleAddonData aHandleAddonData
		);

		/// <summary>
		/// The request pointer here has the type of the aRequest that HTTPServer_RequestCallback
		/// receives; the method string comes back as a BSTR.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string HTTPRequest_GetMethod(System.IntPtr aRequest);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string HTTPRequest_GetURI(System.IntPtr aRequest);

		/// <summary>
		/// The byte array is blittable, so the marshaler pins it and passes its address. Native
		/// writes land directly in the managed array with no copy-back step. aBufferLength tells
		/// native code the array's size, and the int result is passed through unchanged.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int HTTPRequest_GetBody(
			System.IntPtr aRequest,
			[MarshalAs(UnmanagedType.LPArray)] byte[] aOutputBuffer,
			int aBufferLength
		);
		
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool HTTPRequest_IsShortRequest(System.IntPtr aRequest);

		/// <summary>
		/// The argument s is sent as a narrow string. The returned handle is what HTTPServer_Delete
		/// and the other HTTPServer_* imports take.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr HTTPServer_Create(
			[MarshalAs(UnmanagedType.LPStr)] string s
		);

		[DllImport(KDLLImportName)]
		public static extern void HTTPServer_Delete(System.IntPtr aServer);

		/// <summary>
		/// Both defaults are 0 here, unlike the 24000 and 100 of AddonBase_InitServer; like those,
		/// they are fixed at each call site when it is compiled.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void HTTPServer_StartServer(
			System.IntPtr aServer,
			int aPort = 0,
			int aRange = 0
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool HTTPServer_IsRunning(System.IntPtr aServer);
		
		[DllImport(KDLLImportName)]
		public static extern void HTTPServer_StopServer(System.IntPtr aServer);
		
		[DllImport(KDLLImportName)]
		public static extern int HTTPServer_GetPort(System.IntPtr aServer);

		[DllImport(KDLLImportName)]
		public static extern void HTTPServer_SetServerName(
			System.IntPtr aServer,
			[MarshalAs(UnmanagedType.LPStr)] string aServerName
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string HTTPServer_GetServerName(System.IntPtr aServer);

		/// <summary>
		/// This is the only import in the class that spells out CharSet.Unicode and the Cdecl
		/// calling convention; the others use the platform defaults.
		/// HTTPServer_UnregisterRequestHandler takes a handler pointer and the address again, so
		/// keep the returned pointer together with the address string. The callback delegate must
		/// stay referenced until it is unregistered.
		/// </summary>
		[DllImport(KDLLImportName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
		public static extern System.IntPtr HTTPServer_RegisterRequestHandler(
			System.IntPtr aServer,
			HTTPServer_RequestCallback aCallback,
			[MarshalAs(UnmanagedType.LPWStr)] string aAddress //const wchar_t* aAddress
		);

		[DllImport(KDLLImportName)]
		public static extern void HTTPServer_UnregisterRequestHandler(
			System.IntPtr aServer,
			System.IntPtr aHandler,
			[MarshalAs(UnmanagedType.LPWStr)] string aAddress//const wchar_t* aAddress
		);

		//LocalizationManager.h
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string LocalizationManager_Get(int aCode);

		/// <summary>
		/// The code goes out as a narrow string and the text comes back as a BSTR.
		/// LocalizationManager_Get above does the same lookup from an int code.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string LocalizationManager_GetCode(
			 [MarshalAs(UnmanagedType.LPStr)] string aCode
		);

		[DllImport(KDLLImportName)]
		public static extern void LocalizationManager_ReloadLocalizations(
			[MarshalAs(UnmanagedType.I1)] bool aOnlyIfChanged
		);

		/// <summary>
		/// Because LangInfo is passed by ref, the marshaler copies the struct into native memory,
		/// lets native code fill it, and copies it back. On the way back it converts each
		/// fixed-size character buffer to a managed string. Leaving aIdentificator out sends a null
		/// pointer.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void LocalizationManager_GetLang(
			ref LangInfo aInfo,
			[MarshalAs(UnmanagedType.LPWStr)] string aIdentificator = null
		);

		[DllImport(KDLLImportName)]
		public static extern void LocalizationManager_GetLangFromWindows(
			ref LangInfo aInfo,
			int aWindowsLangCode
		);

		[DllImport(KDLLImportName)]
		public static extern void LocalizationManager_GetLangFromOSX(
			ref LangInfo aInfo,
			[MarshalAs(UnmanagedType.LPStr)] string aOSXId
		);

		[DllImport(KDLLImportName)]
		public static extern int LocalizationManager_GetLanguagesCount();
		
		/// <summary>
		/// Takes an index, and LocalizationManager_GetLanguagesCount above gives a count, so this
		/// pair allows the languages to be enumerated. The struct is copied back as described at
		/// LocalizationManager_GetLang.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool LocalizationManager_GetLanguage(
			ref LangInfo aOutLanguag,
			int aLanguageIndex
		);

		//ProjectSettings.h
		[DllImport(KDLLImportName)]
		public static extern void InitProjectSettings(
			ProjectSettings_SyncFromSystem aSyncFromSystemCB,
			ProjectSettings_SaveToSystem aPropertyChangedCB,
			ProjectSettings_GetCoordinateSystemOffset aGetOffset
		);

		/// <summary>
		/// aCompletableId is a plain int, the same shape as the aIntCompletable and
		/// aStringCompletable arguments that the ProjectSettings callbacks receive. The result code
		/// is passed alongside it.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void CompleteCallback_Int(int aCompletableId, int aResultCode);

		/// <summary>
		/// Same as CompleteCallback_Int, plus one wide-string result. CompleteCallback_Strings
		/// below carries two wide-string results; each string is copied to native memory only for
		/// the duration of the call.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void CompleteCallback_String(
			int aCompletableId,
			int aResultCode,
			[MarshalAs(UnmanagedType.LPWStr)] string aResult
		);

		[DllImport(KDLLImportName)]
		public static extern void CompleteCallback_Strings(
			 int aCompletableId,
			 int aResultCode,
			 [MarshalAs(UnmanagedType.LPWStr)] string aResult1,
			 [MarshalAs(UnmanagedType.LPWStr)] string aResult2
		);

		/// <summary>
		/// aData is pinned and passed as a bare pointer without its length, which is why
		/// aDataLength travels separately. Content type and reason are narrow strings.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void CompleteHTTPRequest(
			int aCompletableId,
			int aHTTPCode,
			byte[] aData,
			int aDataLength,
			[MarshalAs(UnmanagedType.LPStr)] string aContentType,
			[MarshalAs(UnmanagedType.LPStr)] string aResponseReason
		);

		/// <summary>
		/// The two ints and the wide message are passed exactly as given; this import does no
		/// arithmetic on them.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void ProgressHTTPRequest(
			int aCompletableId,
			int nominator,
			int denominator,
			[MarshalAs(UnmanagedType.LPWStr)] string aProgressMessage
		);

		[DllImport(KDLLImportName)]
		public static extern void Config_Initialize(
			[MarshalAs(UnmanagedType.LPWStr)] string aConfigFile
		);

		/// <summary>
		/// The returned handle must be released with Config_Delete. The Config_* getters and
		/// setters take it as their first argument.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr Config_Create();

		[DllImport(KDLLImportName)]
		public static extern void Config_Delete(System.IntPtr aConfig);
	
		/// <summary>
		/// Property names are wide here and in Config_SetProperty but narrow in
		/// Config_GetBoolProperty. The same key therefore crosses the boundary in different
		/// encodings depending on which import is used.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string Config_GetProperty(
			IntPtr aConfig,
			[MarshalAs(UnmanagedType.LPWStr)] string aProperty
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Config_GetBoolProperty(
			IntPtr aConfig,
			[MarshalAs(UnmanagedType.LPStr)] string aProperty,
			[MarshalAs(UnmanagedType.I1)] bool aDefaultValue
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Config_SetProperty(
			System.IntPtr aConfig,
			[MarshalAs(UnmanagedType.LPWStr)] string aProperty,
			[MarshalAs(UnmanagedType.LPWStr)] string aValue
		);

		/// <summary>
		/// Looks a setting up by an int instead of a name and returns it as a BSTR.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string Config_GetSetting(System.IntPtr aConfig, int aSetting);

		//Exceptions.h

		[DllImport(KDLLImportName)]
		public static extern void ExceptionTest();

		/// <summary>
		/// Native code keeps the function pointer made from aHandler. The delegate instance must
		/// therefore be held in a managed field for as long as exceptions may be reported.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void RegisterExceptionHandler(Exception_Handler aHandler);

		/// <summary>
		/// Sends a wide message and an int code into native code.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void ThrowException(
			[MarshalAs(UnmanagedType.LPWStr)] string aMessage,
			int aCode
		);

		//solveriauserdata.h
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaUserData_Create();

		[DllImport(KDLLImportName)]
		public static extern void SolveriaUserData_Delete(System.IntPtr aUserData);

		/// <summary>
		/// zData is pinned for the call and aDataLength is passed beside it. The int result comes
		/// back unchanged, and SolveriaUserData_GetLastParseErrorMsg below is the import for
		/// reading a parse message.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int SolveriaUserData_ReadFromMemory(
			System.IntPtr aUserData,
			[MarshalAs(UnmanagedType.LPArray)] byte[] zData,
			int aDataLength
		);

		/// <summary>
		/// Unlike the BStr returns, this LPStr return is copied from a narrow string. The marshaler
		/// then frees the native pointer with CoTaskMemFree, so native code must allocate it from
		/// the COM task allocator. AttributeTypeToString follows the same rule.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.LPStr)]
		public static extern string SolveriaUserData_GetLastParseErrorMsg(System.IntPtr aUserData);

		/// <summary>
		/// Native code writes into the pinned output array, whose size aBufferLength states; the
		/// int result is passed through as returned.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int SolveriaUserData_Serialize(
			System.IntPtr aUserData,
			[MarshalAs(UnmanagedType.LPArray)] byte[] aOutputBuffer,
			int aBufferLength
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaUserData_IsDefault(System.IntPtr aUserData);

		[DllImport(KDLLImportName)]
		public static extern void SolveriaUserData_MakeDefault(System.IntPtr aUserData);

		/// <summary>
		/// This and the next two getters return untyped pointers. Nothing in the marshaling checks
		/// which imports may later receive them; that rests only on matching the names.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaUserData_GetProperties(
			System.IntPtr aUserData
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaUserData_GetIfcProperties(
			System.IntPtr aUserData
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaUserData_GetPropertySets(
			System.IntPtr aUserData
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaUserData_HasData(
			System.IntPtr aUserData,
			[MarshalAs(UnmanagedType.LPStr)] string aDataName
		);

		/// <summary>
		/// The data name goes out as a narrow string, as in SolveriaUserData_HasData and
		/// SolveriaUserData_ClearData.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaUserData_GetData(
			System.IntPtr aUserData,
			[MarshalAs(UnmanagedType.LPStr)] string aDataName
		);

		[DllImport(KDLLImportName)]
		public static extern void SolveriaUserData_ClearData(
			System.IntPtr aUserData,
			[MarshalAs(UnmanagedType.LPStr)] string aDataName
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string SolveriaUserData_ToJson(System.IntPtr aUserData);
		
		/// <summary>
		/// The JSON goes in as UTF-16, while SolveriaUserData_ToJson above returns it as a BSTR.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void SolveriaUserData_FromJson(
			System.IntPtr aUserData,
			[MarshalAs(UnmanagedType.LPWStr)] string aJson
		);

		[DllImport(KDLLImportName)]
		public static extern void SolveriaXMLProperties_Delete(System.IntPtr aProperties);
		
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaXMLProperties_IsEmpty(System.IntPtr aProperties);

		[DllImport(KDLLImportName)]
		public static extern void SolveriaXMLProperties_Clear(System.IntPtr aProperties);

		/// <summary>
		/// The property name is narrow, while the default value and the BSTR result are wide.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string SolveriaXMLProperties_GetUniquePropertyValueOrDefault(
			System.IntPtr aProperties,
			[MarshalAs(UnmanagedType.LPStr)] string aPropertyName,
			[MarshalAs(UnmanagedType.LPWStr)] string aDefaultValue
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string SolveriaXMLProperties_GetUniquePropertyValue(
			IntPtr aProperties,
			[MarshalAs(UnmanagedType.LPStr)] string aPropertyName
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaXMLProperties_HasUniquePropertyValue(
			System.IntPtr aProperties,
			[MarshalAs(UnmanagedType.LPStr)] string aPropertyName
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaXMLProperties_SetUniquePropertyValue(
			IntPtr aProperties,
			[MarshalAs(UnmanagedType.LPStr)] string aPropertyName,
			[MarshalAs(UnmanagedType.LPWStr)] string aValue
		);

		/// <summary>
		/// Stores raw bytes rather than a string. The array is pinned and aValueLength is passed
		/// beside it, so a buffer larger than the data can be handed over.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaXMLProperties_SetUniquePropertyCDataValue(
			IntPtr aProperties,
			[MarshalAs(UnmanagedType.LPStr)] string aPropertyName,
			[MarshalAs(UnmanagedType.LPArray)] byte[] aValue,
			int aValueLength
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SolveriaXMLProperties_ClearUniqueProperty(
			IntPtr aProperties,
			[MarshalAs(UnmanagedType.LPStr)] string aPropertyName
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string SolveriaXMLProperties_ToJson(IntPtr aProperties);

		/// <summary>
		/// Returns a native element pointer of the kind the TiXmlElement_* imports below accept.
		/// TiXmlElement_NextSibling and TiXmlElement_FirstChildElement move from one element
		/// pointer to another.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaXMLProperties_GetFirstUniqueProperty(
			System.IntPtr aProperties
		);
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr TiXmlElement_NextSibling(System.IntPtr aElement);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string TiXmlElement_Name(System.IntPtr aElement);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string TiXmlElement_TextValue(System.IntPtr aElement);

		/// <summary>
		/// The attribute name is wide here, unlike the narrow property names of the
		/// SolveriaXMLProperties_* imports.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string TiXmlElement_Attribute(
			System.IntPtr aElement,
			[MarshalAs(UnmanagedType.LPWStr)] string aAttributeName
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr TiXmlElement_FirstChildElement(System.IntPtr aElement);

		[DllImport(KDLLImportName)]
		public static extern void SolveriaXMLPropertySets_Delete(System.IntPtr aSets);

		/// <summary>
		/// Together with SolveriaXMLPropertySets_NextSet this forms a first/next walk over property
		/// sets. SolveriaXMLPropertySets_GetSet instead looks a set up by a wide name.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaXMLPropertySets_GetFirstSet(System.IntPtr aSets);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaXMLPropertySets_NextSet(
			System.IntPtr aProperties
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr SolveriaXMLPropertySets_GetSet(
			System.IntPtr aSets,
			[MarshalAs(UnmanagedType.LPWStr)] string aSetName
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string SolveriaXMLPropertySet_GetName(IntPtr aProperties);

		//IFCUserData.h
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserData_Create();

		[DllImport(KDLLImportName)]
		public static extern void IFCUserData_Delete(System.IntPtr aIFC);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserData_ToJSON(System.IntPtr aIFC);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserData_HasProperty(
			System.IntPtr aIFC,
			[MarshalAs(UnmanagedType.LPWStr)] string aSetName,
			[MarshalAs(UnmanagedType.LPWStr)] string aPropertyName
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserData_GetPropertySetByName(
			System.IntPtr aIFC,
			[MarshalAs(UnmanagedType.LPWStr)] string aSetName
		);

		/// <summary>
		/// Index and count imports come in pairs here, and the same pattern repeats for properties
		/// in a set and for values in a property.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserData_GetPropertySet(System.IntPtr aIFC, int aIndex);

		[DllImport(KDLLImportName)]
		public static extern int IFCUserData_GetPropertySetsCount(System.IntPtr aIFC);

		[DllImport(KDLLImportName)]
		public static extern void IFCUserDataPropertySet_Delete(System.IntPtr aSet);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataPropertySet_ToJSON(System.IntPtr aSet);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataPropertySet_GetName(System.IntPtr aSet);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataPropertySet_GetDisplayName(System.IntPtr aSet);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataPropertySet_IsApplicableOnEntity(
			System.IntPtr aSet,
			[MarshalAs(UnmanagedType.LPWStr)] string aEntity
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataPropertySet_HasProperty(
			System.IntPtr aSet,
			[MarshalAs(UnmanagedType.LPWStr)] string aProperty
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataPropertySet_GetPropertyByName(
			System.IntPtr aSet,
			[MarshalAs(UnmanagedType.LPWStr)] string aName
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataPropertySet_GetProperty(
			System.IntPtr aSet,
			int aIndex
		);

		[DllImport(KDLLImportName)]
		public static extern int IFCUserDataPropertySet_GetPropertiesCount(System.IntPtr aSet);

		[DllImport(KDLLImportName)]
		public static extern void IFCUserDataProperty_Delete(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataProperty_ToJSON(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataProperty_GetName(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataProperty_GetDisplayName(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataProperty_GetDescription(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		public static extern int IFCUserDataProperty_GetTypeEnum(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataProperty_GetValueAsString(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataProperty_GetValueAsDisplayString(
			System.IntPtr aProperty
		);

		/// <summary>
		/// The value type is looked up by column alone, while IFCUserDataProperty_GetValue below
		/// needs both a row index and a column.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataProperty_GetValueType(
			System.IntPtr aProperty,
			int aColumn
		);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataProperty_GetValue(
			System.IntPtr aProperty,
			int aIndex,
			int aColumn
		);

		[DllImport(KDLLImportName)]
		public static extern int IFCUserDataProperty_GetValuesCount(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataProperty_IsCustom(System.IntPtr aProperty);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataProperty_SetPropertyType(
			System.IntPtr aProperty,
			int aIFCPropertyType
		);

		[DllImport(KDLLImportName)]
		public static extern void IFCUserDataValue_Delete(System.IntPtr aValue);
	
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValue_ToJSON(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValue_GetAsString(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValue_GetAsDisplayString(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValue_GetDefinition(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		public static extern double IFCUserDataValue_GetAsReal(System.IntPtr aValue);

		/// <summary>
		/// C# long is always 64 bits, so the native return must be a 64-bit integer on every
		/// platform. IFCUserDataValue_SetIntValue takes the same width.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern long IFCUserDataValue_GetAsInt(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_GetAsBool(System.IntPtr aValue);

		/// <summary>
		/// Logical values cross as a plain int in both directions, separate from the one-byte bool
		/// used by IFCUserDataValue_GetAsBool and IFCUserDataValue_SetBoolValue.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int IFCUserDataValue_GetAsLogical(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_IsReferenced(System.IntPtr aValue);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataValue_GetDataType(System.IntPtr aValue);

		/// <summary>
		/// The sub-value is addressed by an int index and returned as another value pointer.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataValue_GetSubValue(
			System.IntPtr aValue,
			int aIndex
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_SetDoubleValue(
			System.IntPtr aValue,
			double aDoubleValue
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_SetIntValue(System.IntPtr aValue, long aIntValue);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_SetBoolValue(
			System.IntPtr aValue,
			[MarshalAs(UnmanagedType.I1)] bool aBoolValue
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_SetLogicalValue(
			System.IntPtr aValue,
			int aIntValue
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValue_SetValue(
			System.IntPtr aValue,
			[MarshalAs(UnmanagedType.LPWStr)] string aStringValue
		);
	
		[DllImport(KDLLImportName)]
		public static extern void IFCUserDataValueType_Delete(System.IntPtr aType);
		
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValueType_ToJSON(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValueType_GetIfcType(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		public static extern int IFCUserDataValueType_GetPrimitiveTypeEnum(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValueType_GetDisplayName(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValueType_GetDefinition(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValueType_GetUnitName(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string IFCUserDataValueType_GetUnit(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValueType_IsDerived(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValueType_HasBaseType(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		public static extern System.IntPtr IFCUserDataValueType_GetBaseType(System.IntPtr aType);

		[DllImport(KDLLImportName)]
		public static extern int IFCUserDataValueType_GetComplexComponentsCount(
			System.IntPtr aType
		);

		/// <summary>
		/// Both type names are wide strings, and the result comes back as a one-byte bool.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool IFCUserDataValueType_SetType(
			IntPtr aType,
			[MarshalAs(UnmanagedType.LPWStr)] string aIfcType,
			[MarshalAs(UnmanagedType.LPWStr)] string aPrimitiveType
		);

		//MaterialXMLParser.h
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr CMaterialXMLParser_Create();

		[DllImport(KDLLImportName)]
		public static extern void CMaterialXMLParser_Delete(System.IntPtr aParser);

		/// <summary>
		/// The file name goes out wide; the int result is passed through unchanged.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int CMaterialXMLParser_Parse(
			System.IntPtr aParser,
			[MarshalAs(UnmanagedType.LPWStr)] string aFileName
		);

		/// <summary>
		/// The target is an existing native object passed in by pointer, such as one from
		/// SolveriaUserData_Create; no new object is returned.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool CMaterialXMLParser_GetUserData(
			IntPtr aParser,
			[MarshalAs(UnmanagedType.LPWStr)] string aPath,
			System.IntPtr aSolveriaUserDataTarget
		);

		//wrappers.h
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.LPStr)]
		public static extern string AttributeTypeToString(int aType);

		/// <summary>
		/// Converts a narrow type name to its int code; AttributeTypeToString above goes the other
		/// way.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int AttributeTypeFromString(
			[MarshalAs(UnmanagedType.LPStr)] string aType
		);

		/// <summary>
		/// Plugin name and data go out as wide strings, and the result is a BSTR.
		/// </summary>
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string AddonBase_ExecutePlugin(
			IntPtr aAddon,
			[MarshalAs(UnmanagedType.LPWStr)] string plugin,
			[MarshalAs(UnmanagedType.LPWStr)] string data
		);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool AddonBase_PreprocessDirectory(
			IntPtr aAddon,
			[MarshalAs(UnmanagedType.LPWStr)] string aPath
		);

		/// <summary>
		/// StringVector_GetSize and StringVector_Get allow a native string vector to be read by
		/// index, and StringVector_Append adds a wide string. The IntPtr id arguments of the list
		/// and delete callbacks can be passed to them.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern int StringVector_GetSize(
			System.IntPtr intPtr
		);
		
		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string StringVector_Get(
			System.IntPtr intPtr,
			int index
		);

		[DllImport(KDLLImportName)]
		public static extern void StringVector_Append(
			System.IntPtr intPtr,
			[MarshalAs(UnmanagedType.LPWStr)] string aVal
		);

		/// <summary>
		/// Takes a pointer of the kind the AddonBaseCB_UndoableOperation callback receives.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void UndoableOperation_PeformAndDelete(System.IntPtr intPtr);

		[DllImport(KDLLImportName)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public static extern string UndoableOperation_GetName(System.IntPtr intPtr);

		/// <summary>
		/// The whole array is pinned, while offset and bytesLength travel as separate ints. A slice
		/// can therefore be written without first copying it into a new array.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern void OutputStream_Write(
			System.IntPtr intPtr,
			byte[] bytes,
			int offset,
			int bytesLength
		);

		[DllImport(KDLLImportName)]
		public static extern void OutputStream_Flush(System.IntPtr intPtr);
		
		[DllImport(KDLLImportName)]
		public static extern void OutputStream_Close(System.IntPtr intPtr);

		/// <summary>
		/// Returns a native pointer instead of returning nothing. aReason is narrow, unlike the
		/// wide message of ProgressHTTPRequest.
		/// </summary>
		[DllImport(KDLLImportName)]
		public static extern System.IntPtr CompleteHTTPRequestDelayed(
			int iCompletableId,
			int aHTTPCode,
			[MarshalAs(UnmanagedType.LPStr)] string aReason
		);

		//AddonBase.h
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct LangInfo
		{
			/// <summary>
			/// With CharSet.Unicode, each ByValTStr becomes an inline buffer of SizeConst UTF-16
			/// units that includes the terminator, and Pack = 1 removes padding. The first three
			/// buffers hold 3 + 6 + 64 = 73 characters, or 146 bytes, so iWindowsId sits at byte
			/// offset 146. iOSXId then ends the struct at 146 + 4 + 64 = 214 bytes. A longer string
			/// is cut to SizeConst minus one characters, for example at most 2 for iShortCode.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
			public string iShortCode;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
			public string iFullCode;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string iDisplayName;
			/// <summary>
			/// Int32 is 4 bytes on every platform, which keeps the offsets computed above fixed.
			/// </summary>
			public Int32 iWindowsId;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string iOSXId;
		};
		/// <summary>
		/// None of the callback delegates here carries an UnmanagedFunctionPointer attribute, so
		/// each uses the platform's default calling convention. The I1 attribute makes this result
		/// a one-byte bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AddonBaseCB_DoEvents();

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AddonBaseCB_Finished();

		//typedef void(*AddonBaseCB_GetCredentialsForRealm)(const wchar_t* aResoruceURI, bool aIsProxy, const wchar_t* aRealm, int aLastError, void* aCallable);
		public delegate void AddonBaseCB_GetCredentialsForRealm(
			[MarshalAs(UnmanagedType.LPWStr)] string aResoruceURI,
			[MarshalAs(UnmanagedType.I1)] bool aIsProxy,
			[MarshalAs(UnmanagedType.LPWStr)] string aRealm,
			int aLastError,
			int aCallable
		);

		//typedef int(*AddonBaseCB_HandleCustomUserMessage)(int aCommand, int paramh, void* aParaml);
		public delegate int AddonBaseCB_HandleCustomUserMessage(
			int aCommand,
			int paramh,
			IntPtr aParaml
		);

		//typedef ProgressWindowHandler_HandleCommand(*AddonBaseCB_InitProgressWindow)(ProgressWindowInfo* aMainWindow);
		public delegate ProgressWindowHandler_HandleCommand AddonBaseCB_InitProgressWindow(
			IntPtr aMainWindow
		);

		//typedef void(*AddonBaseCB_ProcessCompleted)();
		public delegate void AddonBaseCB_ProcessCompleted();


		//typedef void(*AddonBaseCB_ProcessFilesOfDirectory)(const wchar_t* aPath, void* aCallable);
		public delegate void AddonBaseCB_ProcessFilesOfDirectory(
			[MarshalAs(UnmanagedType.LPWStr)] string aPath,
			int aCallable
		);

		/// <summary>
		/// Receives the text first and the title second, both as wide strings. This is the reverse
		/// of the AddonBase_ShowAlert import's title-then-text order.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AddonBaseCB_ShowAlert(
			[MarshalAs(UnmanagedType.LPWStr)] string aText,
			[MarshalAs(UnmanagedType.LPWStr)] string aTitle
		);

		/// <summary>
		/// Returns an int rather than a bool, so more than two answers can be passed back.
		/// </summary>
		public delegate int AddonBaseCB_ShowApproval(
			[MarshalAs(UnmanagedType.LPWStr)] string aText,
			[MarshalAs(UnmanagedType.LPWStr)] string aTitle
		);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AddonBaseCB_ShowWarning(
			[MarshalAs(UnmanagedType.LPWStr)] string aText
		);
		
		/// <summary>
		/// The operation pointer is handed through untouched, and UndoableOperation_GetName and
		/// UndoableOperation_PeformAndDelete accept it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool AddonBaseCB_UndoableOperation(
			System.IntPtr undoableOp //IUndoableOperation
		);

		// AttributeHandler.h        
		public delegate int AttributeHandler_GetAttributeUserData(
			int attributeType,
			[MarshalAs(UnmanagedType.LPStr)] string attributeId,
			/*SolveriaUserData**/
			System.IntPtr aOutUserData
		);
		
		public delegate int AttributeHandler_GetSupportedAttributes();
		
		/// <summary>
		/// attributeId arrives as a narrow string and aProperties as an int. The by-ref BStr lets
		/// the callback replace the string, and the marshaler hands the replacement back to native
		/// code as a newly allocated BSTR.
		/// </summary>
		public delegate int AttributeHandler_HandleAttribute(
			int aAttributeType,
			[MarshalAs(UnmanagedType.LPStr)] string attributeId,
			int aProperties,
			[MarshalAs(UnmanagedType.BStr)] ref string aSerialziedJson
			//std::wstring* aSerialziedJson
		);

		public delegate int AttributeHandler_HandleAttributes(
			int attributeType,
			int aProperties,
			[MarshalAs(UnmanagedType.BStr)] ref string aSerialziedJson
			//std::wstring* aSerialziedJson
		);
		
		/// <summary>
		/// Receives the JSON read-only as a wide string, unlike the by-ref BSTR used by
		/// AttributeHandler_HandleAttribute.
		/// </summary>
		public delegate int AttributeHandler_HandleSetAttribute(
			int attributeType,
			[MarshalAs(UnmanagedType.LPStr)] string attributeId,
			[MarshalAs(UnmanagedType.LPWStr)] string aSerialziedJson
		);
		
		/// <summary>
		/// aUserData is a raw native pointer of the kind the SolveriaUserData_* imports accept.
		/// </summary>
		public delegate int AttributeHandler_SetAttributeUserData(
			int attributeType,
			[MarshalAs(UnmanagedType.LPStr)] string attributeId,
			//const SolveriaUserData*
			System.IntPtr aUserData
		);
		
		// CustomDataHandler.h
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool CustomDataHandler_HandleAddonData(
			int aRequestCB,
			[MarshalAs(UnmanagedType.LPWStr)] string aType,
			[MarshalAs(UnmanagedType.LPWStr)] string aModule,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]
			byte[] aDataToSet, //uint8_t const*
			int aDataLength
		);
		
		/// <summary>
		/// SizeParamIndex = 4 counts parameters from zero, so aDataLength sets the array size. For
		/// example, with aDataLength 16 the marshaler builds a 16-element managed copy of
		/// aDataToSet before the callback runs. Changes made to that copy are not written back, and
		/// CustomDataHandler_HandleAddonData above uses the same layout.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool CustomDataHandler_HandleProjectData(
			int aRequestCB,
			[MarshalAs(UnmanagedType.LPWStr)] string aType,
			[MarshalAs(UnmanagedType.LPWStr)] string aModule,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]
			byte[] aDataToSet, //uint8_t const*
			int aDataLength
		);

		// ElementHandler.h
		public delegate void ElementHandler_DeleteElements(
			int aType,
			System.IntPtr aConstStringVectorIds//const StringVector* aConstStringVectorIds
		);

		/// <summary>
		/// Each getter fills an out table of five delegates. On return the marshaler turns each
		/// delegate into a function pointer written into native memory, so the delegates must be
		/// kept in managed fields for as long as native code may call them. A field left null
		/// reaches native code as a null pointer.
		/// </summary>
		public delegate void ElementHandler_GetBeamHandler(out TBeamHandler_CB aCB);

		public delegate void ElementHandler_GetColumnHandler(out TColumnHandler_CB aCB);

		public delegate void ElementHandler_GetDoorHandler(out TDoorHandler_CB aCB);

		public delegate void ElementHandler_GetLampHandler(out TLampHandler_CB aCB);

		public delegate void ElementHandler_GetObjectHandler(out TObjectHandler_CB aCB);

		public delegate void ElementHandler_GetOpeningHandler(out TOpeningHandler_CB aCB);

		public delegate void ElementHandler_GetRoofHandler(out TRoofHandler_CB aCB);

		public delegate void ElementHandler_GetShellHandler(out TShellHandler_CB aCB);

		public delegate void ElementHandler_GetSkylightHandler(
			out TSkylightHandler_CB aCB
		);

		public delegate void ElementHandler_GetSlabHandler(out TSlabHandler_CB aCB);

		public delegate void ElementHandler_GetWallHandler(out TWallHandler_CB aCB);

		public delegate void ElementHandler_GetWindowHandler(out TWindowHandler_CB aCB);

		public delegate void ElementHandler_GetZoneHandler(out TZoneHandler_CB aCB);

		/// <summary>
		/// This result has no I1 attribute, so it uses default bool marshaling as a four-byte
		/// value, unlike the one-byte bools elsewhere.
		/// </summary>
		public delegate bool ElementHandler_HandleRequest(
			System.IntPtr aElementHandler,
			System.IntPtr aRequest,
			int aRequestId
		);

		/// <summary>
		/// aType selects the element kind. aStringVectorIds is a native vector pointer that the
		/// callback can fill with StringVector_Append.
		/// </summary>
		public delegate void ElementHandler_ListElements(
			int aType,
			System.IntPtr aStringVectorIds//const StringVector* aConstStringVectorIds
		);

		//typedef void(*Exception_Handler) (const char*, int, const wchar_t*);
		public delegate void Exception_Handler(
						[MarshalAs(UnmanagedType.LPStr)] string aMessage,
						int aCode,
						[MarshalAs(UnmanagedType.LPWStr)] string aFormattedException);
		//HTTPServer.h	
		//typedef void(*HTTPServer_RequestCallback) (HTTPRequest*, int);
		public delegate void HTTPServer_RequestCallback(
			System.IntPtr aRequest,
			int aCallbackId
		);

		// IBeamHandler.h
		public delegate void IBeamHandler_DeleteBeams(System.IntPtr aConstStringVectorIds);

		/// <summary>
		/// In every element family, GetInfo receives a DetailsType value and a raw info pointer and
		/// returns nothing. SetInfo takes the same arguments and returns a BSTR.
		/// </summary>
		public delegate void IBeamHandler_GetBeamInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IBeamHandler_ListBeams(
			System.IntPtr aStringVectorIds
		);
		
		/// <summary>
		/// The returned managed string is converted into a newly allocated BSTR that native code
		/// receives; returning null gives a null BSTR.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IBeamHandler_SetBeamInfo(
			DetailsType aDetails,
			System.IntPtr info
		);
		
		// IColumnHandler.h	
		public delegate void IColumnHandler_DeleteColumns(System.IntPtr aConstStringVectorIds);
		
		/// <summary>
		/// Follows the same GetInfo and SetInfo shape as the beam delegates above, with
		/// column-specific names.
		/// </summary>
		public delegate void IColumnHandler_GetColumnInfo(DetailsType aDetails, System.IntPtr info);

		public delegate void IColumnHandler_ListColumns(System.IntPtr aStringVectorIds);

		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IColumnHandler_SetColumnInfo(DetailsType aDetails, System.IntPtr info);
		
		// IDoorHandler.h
		public delegate void IDoorHandler_DeleteDoors(System.IntPtr aConstStringVectorIds);

		public delegate void IDoorHandler_GetDoorInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IDoorHandler_ListDoors(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IDoorHandler_SetDoorInfo(DetailsType aDetails, System.IntPtr info);
		
		// IElementHandler.h	
		public delegate int IElementHandler_GetFeatures(int aType);

		// ILampHandler.h
		public delegate void ILampHandler_DeleteLamps(System.IntPtr aConstStringVectorIds);

		public delegate void ILampHandler_GetLampInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void ILampHandler_ListLamps(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string ILampHandler_SetLampInfo(DetailsType aDetails, System.IntPtr info);

		// IObjectHandler.h
		public delegate void IObjectHandler_DeleteObjects(System.IntPtr aConstStringVectorIds);

		/// <summary>
		/// Objects use the same four-delegate shape as every other element family in this section.
		/// </summary>
		public delegate void IObjectHandler_GetObjectInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IObjectHandler_ListObjects(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IObjectHandler_SetObjectInfo(DetailsType aDetails, System.IntPtr info);

		// IOpeningHandler.h
		public delegate void IOpeningHandler_DeleteOpenings(System.IntPtr aConstStringVectorIds);
		
		public delegate void IOpeningHandler_GetOpeningInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IOpeningHandler_ListOpenings(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IOpeningHandler_SetOpeningInfo(DetailsType aDetails, System.IntPtr info);

		// IRoofHandler.h
		public delegate void IRoofHandler_DeleteRoofs(System.IntPtr aConstStringVectorIds);
		
		public delegate void IRoofHandler_GetRoofInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IRoofHandler_ListRoofs(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IRoofHandler_SetRoofInfo(DetailsType aDetails, System.IntPtr info);

		// IShellHandler.h
		public delegate void IShellHandler_DeleteShells(System.IntPtr aConstStringVectorIds);
		
		public delegate void IShellHandler_GetShellInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IShellHandler_ListShells(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IShellHandler_SetShellInfo(DetailsType aDetails, System.IntPtr info);

		// ISkylightHandler.h
		public delegate void ISkylightHandler_DeleteSkylights(
			System.IntPtr aConstStringVectorIds
		);
		
		/// <summary>
		/// Spread over several lines, but the signature is identical to the other GetInfo
		/// delegates.
		/// </summary>
		public delegate void ISkylightHandler_GetSkylightInfo(
			DetailsType aDetails,
			System.IntPtr info
		);
		
		public delegate void ISkylightHandler_ListSkylights(
			System.IntPtr aStringVectorIds
		);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string ISkylightHandler_SetSkylightInfo(
			DetailsType aDetails,
			System.IntPtr info
		);

		// ISlabHandler.h
		public delegate void ISlabHandler_DeleteSlabs(System.IntPtr aConstStringVectorIds);
		
		public delegate void ISlabHandler_GetSlabInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void ISlabHandler_ListSlabs(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string ISlabHandler_SetSlabInfo(
			DetailsType aDetails,
			System.IntPtr info
		);

		// IWallHandler.h
		public delegate void IWallHandler_DeleteWalls(System.IntPtr aConstStringVectorIds);
		
		public delegate void IWallHandler_GetWallInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IWallHandler_ListWalls(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IWallHandler_SetWallInfo(DetailsType aDetails, System.IntPtr info);

		// IWindowHandler.h
		public delegate void IWindowHandler_DeleteWindows(System.IntPtr aConstStringVectorIds);
		
		public delegate void IWindowHandler_GetWindowInfo(
			DetailsType aDetails,
			System.IntPtr info
		);
		
		public delegate void IWindowHandler_ListWindows(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IWindowHandler_SetWindowInfo(
			DetailsType aDetails,
			System.IntPtr info
		);

		// IZoneHandler.h
		public delegate void IZoneHandler_DeleteZones(System.IntPtr aConstStringVectorIds);
		
		/// <summary>
		/// Zone delegates complete the thirteen element families covered by the callback tables
		/// below.
		/// </summary>
		public delegate void IZoneHandler_GetZoneInfo(DetailsType aDetails, System.IntPtr info);
		
		public delegate void IZoneHandler_ListZones(System.IntPtr aStringVectorIds);
		
		[return: MarshalAs(UnmanagedType.BStr)]
		public delegate string IZoneHandler_SetZoneInfo(DetailsType aDetails, System.IntPtr info);

		//ProgressWindowHandler.h

		//typedef int(*ProgressWindowHandler_HandleCommand)(ProgressWindowInfo* aWindow, int aCommand);
		public delegate int ProgressWindowHandler_HandleCommand(
			ProgressWindowInfo aWindow,
			int aCommand
		);

		// ProjectSettings.h
		public delegate bool ProjectSettings_GetCoordinateSystemOffset(out TPoint3D aTarget);

		/// <summary>
		/// The serialized data arrives as a wide string. aIntCompletable has the same int shape
		/// that CompleteCallback_Int takes as aCompletableId.
		/// </summary>
		public delegate void ProjectSettings_SaveToSystem([MarshalAs(UnmanagedType.LPWStr)] string aSerializedData, int aIntCompletable);

		/// <summary>
		/// The delegate returns void and receives only an id. Any result must therefore go back
		/// through a separate import call rather than a return value.
		/// </summary>
		public delegate void ProjectSettings_SyncFromSystem(int aStringCompletable);

		//StatusHandler.h
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool StatusHandler_DoGetAddonInfo(
			[MarshalAs(UnmanagedType.BStr)] ref string aOutputValue
		);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool StatusHandler_DoGetLocalizationInfo(
			[MarshalAs(UnmanagedType.BStr)] ref string aOutputValue
		);

		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool StatusHandler_DoGetPens(
			[MarshalAs(UnmanagedType.BStr)] ref string aOutputValue
		);

		/// <summary>
		/// withDetails arrives as a one-byte bool. The selection goes back through the by-ref BSTR,
		/// alongside the one-byte bool result.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public delegate bool StatusHandler_DoGetSelection(
			[MarshalAs(UnmanagedType.BStr)] ref string aOutputValue,
			[MarshalAs(UnmanagedType.I1)] bool withDetails
		);

		/// <summary>
		/// The string is passed by ref, so any change the callback makes is marshaled back to
		/// native code.
		/// </summary>
		public delegate void StatusHandler_DoSetSelection(
			[MarshalAs(UnmanagedType.BStr)] ref string aInputValue
		);


		public delegate void StatusHandler_ReloadLocalizations();

		// Element handler callback tables
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TBeamHandler_CB
		{
			/// <summary>
			/// Sequential layout with Pack = 1 places the five delegate fields as consecutive
			/// function pointers in declaration order: List, Delete, GetInfo, SetInfo, Features.
			/// The native table must use the same order, so reordering fields here misroutes every
			/// call through it. The other twelve tables below follow the identical pattern.
			/// </summary>
			internal IBeamHandler_ListBeams List;
			internal IBeamHandler_DeleteBeams Delete;
			internal IBeamHandler_GetBeamInfo GetInfo;
			internal IBeamHandler_SetBeamInfo SetInfo;
			/// <summary>
			/// Every table ends with a field of the same IElementHandler_GetFeatures type, which
			/// receives an int and returns an int.
			/// </summary>
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TColumnHandler_CB
		{
			internal IColumnHandler_ListColumns List;
			internal IColumnHandler_DeleteColumns Delete;
			internal IColumnHandler_GetColumnInfo GetInfo;
			internal IColumnHandler_SetColumnInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TDoorHandler_CB
		{
			internal IDoorHandler_ListDoors List;
			internal IDoorHandler_DeleteDoors Delete;
			internal IDoorHandler_GetDoorInfo GetInfo;
			internal IDoorHandler_SetDoorInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TLampHandler_CB
		{
			internal ILampHandler_ListLamps List;
			internal ILampHandler_DeleteLamps Delete;
			internal ILampHandler_GetLampInfo GetInfo;
			internal ILampHandler_SetLampInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TObjectHandler_CB
		{
			internal IObjectHandler_ListObjects List;
			internal IObjectHandler_DeleteObjects Delete;
			internal IObjectHandler_GetObjectInfo GetInfo;
			internal IObjectHandler_SetObjectInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TOpeningHandler_CB
		{
			internal IOpeningHandler_ListOpenings List;
			internal IOpeningHandler_DeleteOpenings Delete;
			internal IOpeningHandler_GetOpeningInfo GetInfo;
			internal IOpeningHandler_SetOpeningInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TRoofHandler_CB
		{
			internal IRoofHandler_ListRoofs List;
			internal IRoofHandler_DeleteRoofs Delete;
			internal IRoofHandler_GetRoofInfo GetInfo;
			internal IRoofHandler_SetRoofInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TShellHandler_CB
		{
			internal IShellHandler_ListShells List;
			internal IShellHandler_DeleteShells Delete;
			internal IShellHandler_GetShellInfo GetInfo;
			internal IShellHandler_SetShellInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TSkylightHandler_CB
		{
			internal ISkylightHandler_ListSkylights List;
			internal ISkylightHandler_DeleteSkylights Delete;
			internal ISkylightHandler_GetSkylightInfo GetInfo;
			internal ISkylightHandler_SetSkylightInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TSlabHandler_CB
		{
			internal ISlabHandler_ListSlabs List;
			internal ISlabHandler_DeleteSlabs Delete;
			internal ISlabHandler_GetSlabInfo GetInfo;
			internal ISlabHandler_SetSlabInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TWallHandler_CB
		{
			internal IWallHandler_ListWalls List;
			internal IWallHandler_DeleteWalls Delete;
			internal IWallHandler_GetWallInfo GetInfo;
			internal IWallHandler_SetWallInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TWindowHandler_CB
		{
			internal IWindowHandler_ListWindows List;
			internal IWindowHandler_DeleteWindows Delete;
			internal IWindowHandler_GetWindowInfo GetInfo;
			internal IWindowHandler_SetWindowInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TZoneHandler_CB
		{
			/// <summary>
			/// Last of the thirteen tables. As with the others, each delegate stored here is
			/// marshaled as a function pointer when the out parameter returns.
			/// </summary>
			internal IZoneHandler_ListZones List;
			internal IZoneHandler_DeleteZones Delete;
			internal IZoneHandler_GetZoneInfo GetInfo;
			internal IZoneHandler_SetZoneInfo SetInfo;
			internal IElementHandler_GetFeatures Features;
		}
	}
}
