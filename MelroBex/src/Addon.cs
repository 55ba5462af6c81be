/*
 * Bridges a managed add-on to a native SolveriaCommon core. The Addon constructor creates the
 * native object and wraps each overridable hook in a delegate that native code calls back.
 * Construction registers the general callbacks: completion, credentials, files, dialogs, undo and
 * project settings. InitAddon later registers the status handler, and InitServer registers the
 * attribute, element and custom-data handlers before starting the server; all of these use the
 * handle in m_Impl. Data crosses as JSON text, string vectors or info wrappers, and managed
 * exceptions become numeric codes, JSON error objects or SolveriaCommon.ThrowException calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelroBex.Handlers;
using MelroBex.Handlers.Element;
using MelroBex.Handlers.Element.Definitions;
using MelroBex.UserData;

namespace MelroBex
{
	/// <summary>
	/// Subclasses change behaviour by overriding the protected virtual Init, Create and On methods.
	/// Each base version returns null, false or a fixed code, so a plain Addon registers none of
	/// the optional handlers.
	/// </summary>
	public class Addon : HTTPServer
	{
		/// <summary>
		/// Any of these may be null. A null status, attribute, element or custom data handler means
		/// its callbacks are never registered. Null project settings make the settings callbacks
		/// answer -1, and a null progress window makes the init callback return null.
		/// </summary>
		private StatusHandler					statusHandler;
		private ProgressWindow					progressWindow;
		private ProjectSettings					projectSettings;
		private RequestsHandler					requestsHandler;
		private List<AddonHandlerBase>			addonHandlers;
		private IAttributeHandler				attributeHandler;
		private Handlers.IElementHandler		elementHandler;
		private CustomDataHandler				customDataHandler;

		/// <summary>
		/// Delegates passed to SolveriaCommon are kept in fields so they stay reachable for as long
		/// as the native side may call them. A delegate referenced only from unmanaged code can be
		/// collected by the garbage collector.
		/// </summary>
		private readonly SolveriaCommon.AddonBaseCB_ProcessCompleted			d_processComplete;
		private readonly SolveriaCommon.AddonBaseCB_GetCredentialsForRealm	d_getCredentials;
		private readonly SolveriaCommon.AddonBaseCB_ProcessFilesOfDirectory	d_processFiles;
		private readonly SolveriaCommon.AddonBaseCB_HandleCustomUserMessage	d_handleCustomMessage;
		private readonly SolveriaCommon.AddonBaseCB_InitProgressWindow		d_initProgressWindow;
		private readonly SolveriaCommon.AddonBaseCB_Finished					d_handleFinished;
		private readonly SolveriaCommon.AddonBaseCB_ShowApproval				d_showApproval;
		private readonly SolveriaCommon.AddonBaseCB_ShowAlert				d_showAlert;
		private readonly SolveriaCommon.AddonBaseCB_ShowWarning				d_showWarning;
		private readonly SolveriaCommon.AddonBaseCB_DoEvents					d_doEvents;
		private readonly SolveriaCommon.AddonBaseCB_UndoableOperation		d_undoableOp;

		/// <summary>
		/// Status callbacks are assigned only in InitAddon, and only when InitStatusHandler returns
		/// a handler.
		/// </summary>
		private SolveriaCommon.StatusHandler_DoGetSelection			d_getSelection;
		private SolveriaCommon.StatusHandler_DoSetSelection			d_setSelection;
		private SolveriaCommon.StatusHandler_DoGetPens				d_getPens;
		private SolveriaCommon.StatusHandler_DoGetAddonInfo			d_getAddonInfo;
		private SolveriaCommon.StatusHandler_DoGetLocalizationInfo	d_getLocalizationInfo;
		private SolveriaCommon.StatusHandler_ReloadLocalizations		d_reloadLocalizations;

		/// <summary>
		/// Attribute callbacks are assigned in InitServer, and only when InitAttributeHandler
		/// returns a handler.
		/// </summary>
		private SolveriaCommon.AttributeHandler_GetSupportedAttributes	d_getSupportedAttributes;
		private SolveriaCommon.AttributeHandler_GetAttributeUserData		d_getAttributeUserData;
		private SolveriaCommon.AttributeHandler_HandleAttribute			d_handleAttribute;
		private SolveriaCommon.AttributeHandler_HandleAttributes			d_handleAttributes;
		private SolveriaCommon.AttributeHandler_HandleSetAttribute		d_handleSetAttribute;
		private SolveriaCommon.AttributeHandler_SetAttributeUserData		d_setAttributeUserData;

		/// <summary>
		/// List and Delete stay null unless the concrete element handler type declares the matching
		/// method. Each per-type getter stays null when its handler is null or its lookup threw.
		/// </summary>
		private SolveriaCommon.ElementHandler_ListElements			d_handleElement_List;
		private SolveriaCommon.ElementHandler_DeleteElements			d_handleElement_Delete;
		private SolveriaCommon.ElementHandler_GetWallHandler			d_handleElement_Wall;
		private SolveriaCommon.ElementHandler_GetSlabHandler			d_handleElement_Slab;
		private SolveriaCommon.ElementHandler_GetRoofHandler			d_handleElement_Roof;
		private SolveriaCommon.ElementHandler_GetShellHandler		d_handleElement_Shell;
		private SolveriaCommon.ElementHandler_GetDoorHandler			d_handleElement_Door;
		private SolveriaCommon.ElementHandler_GetWindowHandler		d_handleElement_Window;
		private SolveriaCommon.ElementHandler_GetSkylightHandler		d_handleElement_Skylight;
		private SolveriaCommon.ElementHandler_GetLampHandler			d_handleElement_Lamp;
		private SolveriaCommon.ElementHandler_GetBeamHandler			d_handleElement_Beam;
		private SolveriaCommon.ElementHandler_GetColumnHandler		d_handleElement_Column;
		private SolveriaCommon.ElementHandler_GetOpeningHandler		d_handleElement_Opening;
		private SolveriaCommon.ElementHandler_GetObjectHandler		d_handleElement_Object;
		private SolveriaCommon.ElementHandler_GetZoneHandler			d_handleElement_Zone;
		private SolveriaCommon.ElementHandler_HandleRequest			d_handleElement_Request;

		/// <summary>
		/// Per-element-type callback tables. The matching getter delegate fills each table and
		/// hands it out through its out parameter. Keeping the table in a field also keeps its five
		/// delegates referenced.
		/// </summary>
		private SolveriaCommon.TWallHandler_CB		d_WallHandler;
		private SolveriaCommon.TSlabHandler_CB		d_SlabHandler;
		private SolveriaCommon.TRoofHandler_CB		d_RoofHandler;
		private SolveriaCommon.TShellHandler_CB		d_ShellHandler;
		private SolveriaCommon.TWindowHandler_CB		d_WindowHandler;
		private SolveriaCommon.TDoorHandler_CB		d_DoorHandler;
		private SolveriaCommon.TSkylightHandler_CB	d_SkylightHandler;
		private SolveriaCommon.TLampHandler_CB		d_LampHandler;
		private SolveriaCommon.TBeamHandler_CB		d_BeamHandler;
		private SolveriaCommon.TColumnHandler_CB		d_ColumnHandler;
		private SolveriaCommon.TObjectHandler_CB		d_ObjectHandler;
		private SolveriaCommon.TOpeningHandler_CB	d_OpeningHandler;
		private SolveriaCommon.TZoneHandler_CB		d_ZoneHandler;

		/// <summary>
		/// Project-settings bridge, registered once through InitProjectSettings in the constructor.
		/// </summary>
		private readonly SolveriaCommon.ProjectSettings_SyncFromSystem				d_psSyncFromSystem;
		private readonly SolveriaCommon.ProjectSettings_SaveToSystem					d_psSaveToSystem;
		private readonly SolveriaCommon.ProjectSettings_GetCoordinateSystemOffset	d_psGetCoordinateSystemOffset;

		/// <summary>
		/// d_pwHandleCommand is created only when CreateProgressWindow returns a window.
		/// </summary>
		private SolveriaCommon.CustomDataHandler_HandleProjectData	d_customDataHandlerProjectData;
		private SolveriaCommon.CustomDataHandler_HandleAddonData		d_customDataHandlerAddonData;
		private SolveriaCommon.ProgressWindowHandler_HandleCommand	d_pwHandleCommand;
		private readonly SolveriaCommon.Exception_Handler			d_exceptionHandler;

		/// <summary>
		/// The base starts with a zero handle until AddonBase_Create returns one. Configuration is
		/// initialised first, then the exception handler is registered. Project settings are
		/// created before InitProjectSettings registers the callbacks that read them.
		/// AddonBase_Create comes last because it receives every general callback built here. The
		/// thread flags, check interval and version are passed through unchanged.
		/// </summary>
		public Addon(bool aExecuteRequestsInMainThread, bool aProcessDownloadInMainThread, int aPeriodicCheckIntervalS, BTVersion version, string configFile = null) :
			base(IntPtr.Zero)
		{
			// A null config file path is passed on as an empty string.
			SolveriaCommon.Config_Initialize(configFile ?? "");
			addonHandlers = new List<AddonHandlerBase>();

			d_processComplete = () =>
			{
				ProcessCompleted();
			};
			// The native completion token is wrapped so the override can answer later through
			// callback.Completed instead of returning a value here.
			d_getCredentials = (aResourceURI, aIsProxy, aRealm, aLastError, aStringsCompletable) =>
			{
				StringsCompletedCallback callback = new StringsCompletedCallback(aStringsCompletable);
				GetCredentialsForRealm(aResourceURI, aIsProxy, aRealm, aLastError, callback);
			};
			// The same wrapping as for credentials, with a single-string completion callback.
			d_processFiles = (aPath, aStringCompletable) =>
			{
				StringCompletedCallback callback = new StringCompletedCallback(aStringCompletable);
				ProcessFilesOfDirectory(aPath, callback);
			};
			// The return value of HandleCustomUserMessage goes straight back to native code; the
			// base returns -10000.
			d_handleCustomMessage = (aCommand, paramh, aParaml) =>
			{
				return HandleCustomUserMessage(aCommand, paramh, aParaml);
			};
			// Errors reported through this handler surface as BTException, carrying the message,
			// code and backtrace, so managed catch blocks see them like any other exception.
			d_exceptionHandler = (aMessage, aCode, backtrace) =>
			{
				throw new BTException(aMessage, aCode, backtrace);
			};
			d_handleFinished = () =>
			{
				return AddonFinished();
			};
			// Receives the host main window handle. A command handler is built and returned only
			// when CreateProgressWindow yields a window; otherwise native code gets null and no
			// command callback exists.
			d_initProgressWindow = aMainWindowHandle =>
			{
				progressWindow = CreateProgressWindow(aMainWindowHandle);
				if (progressWindow != null)
				{
					d_pwHandleCommand = (aWindow, aCommand) =>
					{
						return progressWindow.HandleCommand(aWindow, aCommand);
					};
					return d_pwHandleCommand;
				}
				return null;
			};
			// Native code passes (text, title) but OnApproval takes (title, text), so the
			// arguments are swapped here. The enum is returned as its int, for example EApproved
			// gives 1.
			d_showApproval = (text, title) =>
			{
				return (int)OnApproval(title, text);
			};
			// The same (text, title) to (title, text) swap as for approval; the bool result tells
			// native code whether the alert was handled.
			d_showAlert = (text, title) =>
			{
				return OnAlert(title, text);
			};
			d_showWarning = text =>
			{
				return OnWarning(text);
			};
			d_doEvents = () =>
			{
				return OnDoEvents();
			};
			// The raw operation is wrapped in UndoableOperation before the hook sees it; the base
			// hook returns false.
			d_undoableOp = op =>
			{
				UndoableOperation operation = new UndoableOperation(op);
				return OnUndoableOp(operation);
			};

			// Registered here so it is already in place when InitProjectSettings and
			// AddonBase_Create run.
			SolveriaCommon.RegisterExceptionHandler(d_exceptionHandler);

			// The default is ProjectSettingsMemory, but an override may return null, which the
			// callbacks below check at call time.
			projectSettings = CreateProjectSettings();

			// Because the lambda reads projectSettings when it runs, null settings complete the
			// request with -1 instead of throwing.
			d_psSyncFromSystem = aCompletable =>
			{
				JsonCompletedCallback callback = new JsonCompletedCallback(aCompletable);
				if (projectSettings == null)
				{
					callback.Completed(-1);
					return;
				}
				projectSettings.ReadSystemProperties(callback);
			};
			// The properties arrive as JSON text and are parsed into a JObject before the write.
			// Text that is not a JSON object makes JObject.Parse throw before the callback is
			// completed.
			d_psSaveToSystem = (properties, aCompletable) =>
			{
				IntCompletedCallback callback = new IntCompletedCallback(aCompletable);
				if (projectSettings == null)
				{
					callback.Completed(-1);
					return;
				}
				projectSettings.WriteSystemProperties(JObject.Parse(properties), callback);
			};
			// Bound to the private method so the offset query also handles null settings.
			d_psGetCoordinateSystemOffset = GetCoordinateSystemOffset;

			SolveriaCommon.InitProjectSettings(d_psSyncFromSystem, d_psSaveToSystem, d_psGetCoordinateSystemOffset);

			// The handle returned here is the one InitAddon, InitServer, the public forwarding
			// methods and DoDispose all pass back to native code.
			m_Impl = SolveriaCommon.AddonBase_Create(aExecuteRequestsInMainThread, aProcessDownloadInMainThread, aPeriodicCheckIntervalS, version,
				d_processComplete, d_getCredentials, d_processFiles, d_handleCustomMessage, d_handleFinished, d_initProgressWindow,
				d_showApproval, d_showAlert, d_showWarning, d_doEvents, d_undoableOp);
		}

		/// <summary>
		/// The base declines every undoable operation; subclasses override it to handle one.
		/// </summary>
		protected virtual bool OnUndoableOp(UndoableOperation oper)
		{
			return false;
		}

		/// <summary>
		/// Deletes the native object at most once. Zeroing the handle turns a repeated dispose into
		/// a no-op.
		/// </summary>
		protected override void DoDispose()
		{
			if (m_Impl != IntPtr.Zero)
			{
				SolveriaCommon.AddonBase_Delete(m_Impl);
				m_Impl = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Registers the status callbacks when InitStatusHandler returns a handler, then
		/// initialises the native add-on with the server window, software, brand, server address
		/// and hide-on-close flag. It relies on the handle created in the constructor.
		/// </summary>
		protected void InitAddon(IntPtr aAddonServerWindow, string aAddonSoftware, string aBrand = null, string aServerAddress = null, bool aHideOnClose = true)
		{
			statusHandler = InitStatusHandler();
			// The selection getter and setter are passed as null when selection is unsupported,
			// and the pen getter when pens are unsupported. Add-on info, localization info and
			// reload are always registered once a status handler exists.
			if (statusHandler != null)
			{
				d_getSelection = DoGetSelection;
				d_setSelection = DoSetSelection;
				d_getPens = DoGetPens;
				d_getAddonInfo = DoGetAddonInfo;
				d_getLocalizationInfo = DoGetLocalizationInfo;
				d_reloadLocalizations = () =>
				{
					statusHandler.ReloadLocalizations();
				};

				SolveriaCommon.AddonBase_RegisterStatusHandler(GetImpl(),
					statusHandler.IsSelectionSupported() ? d_getSelection : null,
					statusHandler.IsSelectionSupported() ? d_setSelection : null,
					statusHandler.IsPensSupported() ? d_getPens : null,
					d_getAddonInfo, d_getLocalizationInfo, d_reloadLocalizations);
			}
			SolveriaCommon.AddonBase_InitAddon(GetImpl(), aAddonServerWindow, aAddonSoftware, aBrand, aServerAddress, aHideOnClose);
		}

		/// <summary>
		/// Builds the requests handler and fills the shared handler list. It then registers
		/// attribute, element and custom data callbacks for whichever handlers the overrides
		/// return, and starts the server last. aPort and aPortRange (24000 and 100 by default)
		/// reach AddonBase_InitServer unchanged.
		/// </summary>
		protected void InitServer(int aPort = 24000, int aPortRange = 100)
		{
			requestsHandler = InitRequestsHandler();
			// The list is created in the constructor, so overrides can add to it in place. It is
			// passed by ref, so an override may also replace it.
			InitHandlers(ref addonHandlers);

			attributeHandler = InitAttributeHandler();
			if (attributeHandler != null)
			{
				// Encodes the supported types as a bitmask in which type value n sets bit n-1. For
				// example, types with values 1 and 3 give 1 | 4 = 5.
				d_getSupportedAttributes = () =>
				{
					int mask = 0;
					foreach (AttributeType type in attributeHandler.GetSupportedAttributes())
						mask |= 1 << ((int)type - 1);
					return mask;
				};
				d_handleAttribute = DoHandleAttribute;
				d_handleAttributes = DoHandleAttributes;
				// Parses the incoming JSON and applies it. Success returns 0. Any failure, parse
				// errors included, returns the exception HResult, or -5 when that is zero.
				d_handleSetAttribute = (aAttributeType, attributeId, aSerialziedJson) =>
				{
					try
					{
						JObject json = JObject.Parse(aSerialziedJson);
						attributeHandler.HandleSetAttribute((AttributeType)aAttributeType, attributeId, json);
					}
					catch (Exception e)
					{
						aSerialziedJson = new JObject
						{
							["message"] = e.Message,
							["stack_trace"] = e.InnerException != null ? e.InnerException.StackTrace : e.StackTrace,
							["error"] = e.HResult
						}.ToString(Formatting.None);
						return e.HResult != 0 ? e.HResult : -5;
					}
					return 0;
				};
				// Wraps the native output buffer in SolveriaUserData and lets the handler fill it
				// by reference. Failures map to HResult or -5, and success returns 0.
				d_getAttributeUserData = (aAttributeType, attributeId, aOutUserData) =>
				{
					try
					{
						SolveriaUserData userData = new SolveriaUserData(aOutUserData);
						attributeHandler.GetAttributeUserData((AttributeType)aAttributeType, attributeId, ref userData);
					}
					catch (Exception e)
					{
						return e.HResult != 0 ? e.HResult : -5;
					}
					return 0;
				};
				// Wraps the native user data for reading and passes it to the handler, with the
				// same 0, HResult or -5 result rule.
				d_setAttributeUserData = (aAttributeType, attributeId, aUserData) =>
				{
					try
					{
						SolveriaUserData userData = new SolveriaUserData(aUserData);
						attributeHandler.SetAttributeUserData((AttributeType)aAttributeType, attributeId, userData);
					}
					catch (Exception e)
					{
						return e.HResult != 0 ? e.HResult : -5;
					}
					return 0;
				};

				// The set-attribute callback comes second here, between the single and multiple
				// attribute handlers, which differs from the order in which the delegates were
				// built.
				SolveriaCommon.AddonBase_RegisterAttributeHandler(m_Impl, d_handleAttribute, d_handleSetAttribute, d_handleAttributes,
					d_getSupportedAttributes, d_getAttributeUserData, d_setAttributeUserData);
			}

			elementHandler = InitElementHandler();
			if (elementHandler != null)
			{
				// GetDeclaredMethod looks only at methods declared on the runtime type itself, so
				// an inherited ListElements does not count. Without one, the callback stays null
				// and is registered as null.
				if (elementHandler.GetType().GetTypeInfo().GetDeclaredMethod("ListElements") != null)
				{
					// Appends each id yielded by the handler to the native string vector, in
					// enumeration order.
					d_handleElement_List = (aType, aStringVectorIds) =>
					{
						StringVector ids = new StringVector(aStringVectorIds);
						foreach (string id in elementHandler.ListElements((TElementType)aType))
							ids.Append(id);
					};
				}
				if (elementHandler.GetType().GetTypeInfo().GetDeclaredMethod("DeleteElements") != null)
				{
					// Hands the native id list to the handler as a read-only ConstStringVector.
					d_handleElement_Delete = (aType, aStringVectorIds) =>
					{
						ConstStringVector ids = new ConstStringVector(aStringVectorIds);
						elementHandler.DeleteElements((TElementType)aType, ids);
					};
				}
				// Wraps the request id and raw request so the element handler can answer later
				// through the callback. The handler's return value goes straight back to native
				// code.
				d_handleElement_Request = (handler, request, requestId) =>
				{
					HTTPRequestCallback callback = new HTTPRequestCallback(requestId);
					HTTPRequest httpRequest = new HTTPRequest(request);
					return elementHandler.HandleRequest(callback, httpRequest, handler);
				};

				// Each element type is probed in its own try block. An exception from the getter
				// is swallowed and leaves only that type's callback null, so the other types still
				// register.
				try
				{
					IWallHandler wh = elementHandler.GetWallHandler();
					if (wh != null)
					{
						// Runs when native code asks for the wall table. It fills all five members
						// of d_WallHandler and passes the table out; every element type below
						// repeats this pattern with its own handler and info wrapper.
						d_handleElement_Wall = (out SolveriaCommon.TWallHandler_CB aCB) =>
						{
							// Delete, List, GetInfo and SetInfo report failures through
							// SolveriaCommon.ThrowException with the exception message and
							// HResult, so errors are handed to native code rather than left to
							// escape the callback.
							d_WallHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									wh.DeleteWalls(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_WallHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in wh.ListWalls())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							// Builds the wrapper over the native info with the detail flag, lets
							// the handler fill it by reference, then calls Store on the filled
							// wrapper. SetInfo below wraps the same way but does not call Store.
							d_WallHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TWallInfo elementInfo = new TWallInfo(info, aDetails);
									wh.GetWallInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							// Returns the handler's string result; an empty string is returned
							// after ThrowException.
							d_WallHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TWallInfo elementInfo = new TWallInfo(info, aDetails);
									return wh.SetWallInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							// Unlike the other members, Features swallows every exception and
							// reports 0.
							d_WallHandler.Features = type =>
							{
								try
								{
									return (int)wh.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							// Hands the filled table to the native caller through the out
							// parameter.
							aCB = d_WallHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Slab callbacks follow the wall pattern, routed to DeleteSlabs, ListSlabs,
					// GetSlabInfo, SetSlabInfo and GetFeatures.
					ISlabHandler SlabH = elementHandler.GetSlabHandler();
					if (SlabH != null)
					{
						d_handleElement_Slab = (out SolveriaCommon.TSlabHandler_CB aCB) =>
						{
							d_SlabHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									SlabH.DeleteSlabs(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_SlabHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in SlabH.ListSlabs())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_SlabHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TSlabInfo elementInfo = new TSlabInfo(info, aDetails);
									SlabH.GetSlabInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_SlabHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TSlabInfo elementInfo = new TSlabInfo(info, aDetails);
									return SlabH.SetSlabInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_SlabHandler.Features = type =>
							{
								try
								{
									return (int)SlabH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_SlabHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Roof callbacks follow the wall pattern with TRoofInfo; a getter exception
					// leaves only the roof entry null.
					IRoofHandler RoofH = elementHandler.GetRoofHandler();
					if (RoofH != null)
					{
						d_handleElement_Roof = (out SolveriaCommon.TRoofHandler_CB aCB) =>
						{
							d_RoofHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									RoofH.DeleteRoofs(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_RoofHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in RoofH.ListRoofs())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_RoofHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TRoofInfo elementInfo = new TRoofInfo(info, aDetails);
									RoofH.GetRoofInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_RoofHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TRoofInfo elementInfo = new TRoofInfo(info, aDetails);
									return RoofH.SetRoofInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_RoofHandler.Features = type =>
							{
								try
								{
									return (int)RoofH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_RoofHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Shell callbacks follow the wall pattern with TShellInfo and the shell
					// handler's methods.
					IShellHandler ShellH = elementHandler.GetShellHandler();
					if (ShellH != null)
					{
						d_handleElement_Shell = (out SolveriaCommon.TShellHandler_CB aCB) =>
						{
							d_ShellHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									ShellH.DeleteShells(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ShellHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in ShellH.ListShells())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ShellHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TShellInfo elementInfo = new TShellInfo(info, aDetails);
									ShellH.GetShellInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ShellHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TShellInfo elementInfo = new TShellInfo(info, aDetails);
									return ShellH.SetShellInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_ShellHandler.Features = type =>
							{
								try
								{
									return (int)ShellH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_ShellHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Door callbacks follow the wall pattern with TDoorInfo, including Store after
					// GetDoorInfo.
					IDoorHandler DoorH = elementHandler.GetDoorHandler();
					if (DoorH != null)
					{
						d_handleElement_Door = (out SolveriaCommon.TDoorHandler_CB aCB) =>
						{
							d_DoorHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									DoorH.DeleteDoors(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_DoorHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in DoorH.ListDoors())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_DoorHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TDoorInfo elementInfo = new TDoorInfo(info, aDetails);
									DoorH.GetDoorInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_DoorHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TDoorInfo elementInfo = new TDoorInfo(info, aDetails);
									return DoorH.SetDoorInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_DoorHandler.Features = type =>
							{
								try
								{
									return (int)DoorH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_DoorHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Window callbacks follow the wall pattern with TWindowInfo and the window
					// handler's methods.
					IWindowHandler WindowH = elementHandler.GetWindowHandler();
					if (WindowH != null)
					{
						d_handleElement_Window = (out SolveriaCommon.TWindowHandler_CB aCB) =>
						{
							d_WindowHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									WindowH.DeleteWindows(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_WindowHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in WindowH.ListWindows())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_WindowHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TWindowInfo elementInfo = new TWindowInfo(info, aDetails);
									WindowH.GetWindowInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_WindowHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TWindowInfo elementInfo = new TWindowInfo(info, aDetails);
									return WindowH.SetWindowInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_WindowHandler.Features = type =>
							{
								try
								{
									return (int)WindowH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_WindowHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Skylight callbacks follow the wall pattern with TSkylightInfo, and Features
					// still returns 0 on any exception.
					ISkylightHandler SkylightH = elementHandler.GetSkylightHandler();
					if (SkylightH != null)
					{
						d_handleElement_Skylight = (out SolveriaCommon.TSkylightHandler_CB aCB) =>
						{
							d_SkylightHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									SkylightH.DeleteSkylights(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_SkylightHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in SkylightH.ListSkylights())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_SkylightHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TSkylightInfo elementInfo = new TSkylightInfo(info, aDetails);
									SkylightH.GetSkylightInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_SkylightHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TSkylightInfo elementInfo = new TSkylightInfo(info, aDetails);
									return SkylightH.SetSkylightInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_SkylightHandler.Features = type =>
							{
								try
								{
									return (int)SkylightH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_SkylightHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Lamp callbacks follow the wall pattern with TLampInfo and the lamp handler's
					// methods.
					ILampHandler LampH = elementHandler.GetLampHandler();
					if (LampH != null)
					{
						d_handleElement_Lamp = (out SolveriaCommon.TLampHandler_CB aCB) =>
						{
							d_LampHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									LampH.DeleteLamps(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_LampHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in LampH.ListLamps())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_LampHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TLampInfo elementInfo = new TLampInfo(info, aDetails);
									LampH.GetLampInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_LampHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TLampInfo elementInfo = new TLampInfo(info, aDetails);
									return LampH.SetLampInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_LampHandler.Features = type =>
							{
								try
								{
									return (int)LampH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_LampHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Beam callbacks follow the wall pattern with TBeamInfo and the beam handler's
					// methods.
					IBeamHandler BeamH = elementHandler.GetBeamHandler();
					if (BeamH != null)
					{
						d_handleElement_Beam = (out SolveriaCommon.TBeamHandler_CB aCB) =>
						{
							d_BeamHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									BeamH.DeleteBeams(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_BeamHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in BeamH.ListBeams())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_BeamHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TBeamInfo elementInfo = new TBeamInfo(info, aDetails);
									BeamH.GetBeamInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_BeamHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TBeamInfo elementInfo = new TBeamInfo(info, aDetails);
									return BeamH.SetBeamInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_BeamHandler.Features = type =>
							{
								try
								{
									return (int)BeamH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_BeamHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Column callbacks follow the wall pattern with TColumnInfo and the column
					// handler's methods.
					IColumnHandler ColumnH = elementHandler.GetColumnHandler();
					if (ColumnH != null)
					{
						d_handleElement_Column = (out SolveriaCommon.TColumnHandler_CB aCB) =>
						{
							d_ColumnHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									ColumnH.DeleteColumns(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ColumnHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in ColumnH.ListColumns())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ColumnHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TColumnInfo elementInfo = new TColumnInfo(info, aDetails);
									ColumnH.GetColumnInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ColumnHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TColumnInfo elementInfo = new TColumnInfo(info, aDetails);
									return ColumnH.SetColumnInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_ColumnHandler.Features = type =>
							{
								try
								{
									return (int)ColumnH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_ColumnHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Opening callbacks follow the wall pattern with TOpeningInfo and the opening
					// handler's methods.
					IOpeningHandler OpeningH = elementHandler.GetOpeningHandler();
					if (OpeningH != null)
					{
						d_handleElement_Opening = (out SolveriaCommon.TOpeningHandler_CB aCB) =>
						{
							d_OpeningHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									OpeningH.DeleteOpenings(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_OpeningHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in OpeningH.ListOpenings())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_OpeningHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TOpeningInfo elementInfo = new TOpeningInfo(info, aDetails);
									OpeningH.GetOpeningInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_OpeningHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TOpeningInfo elementInfo = new TOpeningInfo(info, aDetails);
									return OpeningH.SetOpeningInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_OpeningHandler.Features = type =>
							{
								try
								{
									return (int)OpeningH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_OpeningHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Object callbacks follow the wall pattern with TObjectInfo and the object
					// handler's methods.
					IObjectHandler ObjectH = elementHandler.GetObjectHandler();
					if (ObjectH != null)
					{
						d_handleElement_Object = (out SolveriaCommon.TObjectHandler_CB aCB) =>
						{
							d_ObjectHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									ObjectH.DeleteObjects(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ObjectHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in ObjectH.ListObjects())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ObjectHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TObjectInfo elementInfo = new TObjectInfo(info, aDetails);
									ObjectH.GetObjectInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ObjectHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TObjectInfo elementInfo = new TObjectInfo(info, aDetails);
									return ObjectH.SetObjectInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_ObjectHandler.Features = type =>
							{
								try
								{
									return (int)ObjectH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_ObjectHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				try
				{
					// Zone callbacks follow the wall pattern with TZoneInfo, the last element type
					// probed.
					IZoneHandler ZoneH = elementHandler.GetZoneHandler();
					if (ZoneH != null)
					{
						d_handleElement_Zone = (out SolveriaCommon.TZoneHandler_CB aCB) =>
						{
							d_ZoneHandler.Delete = aStringVector =>
							{
								try
								{
									ConstStringVector elements = new ConstStringVector(aStringVector);
									ZoneH.DeleteZones(elements);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ZoneHandler.List = aStringVector =>
							{
								try
								{
									StringVector elements = new StringVector(aStringVector);
									foreach (string id in ZoneH.ListZones())
										elements.Append(id);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ZoneHandler.GetInfo = (aDetails, info) =>
							{
								try
								{
									TZoneInfo elementInfo = new TZoneInfo(info, aDetails);
									ZoneH.GetZoneInfo(aDetails, ref elementInfo);
									elementInfo.Store();
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
								}
							};
							d_ZoneHandler.SetInfo = (aDetails, info) =>
							{
								try
								{
									TZoneInfo elementInfo = new TZoneInfo(info, aDetails);
									return ZoneH.SetZoneInfo(aDetails, elementInfo);
								}
								catch (Exception e)
								{
									SolveriaCommon.ThrowException(e.Message, e.HResult);
									return "";
								}
							};
							d_ZoneHandler.Features = type =>
							{
								try
								{
									return (int)ZoneH.GetFeatures((TElementType)type);
								}
								catch (Exception)
								{
									return 0;
								}
							};
							aCB = d_ZoneHandler;
						};
					}
				}
				catch (Exception)
				{
				}

				// Every element callback is passed even when null. In this argument order the
				// object getter precedes the opening getter, and the request handler comes last.
				SolveriaCommon.AddonBase_RegisterElementHandler(m_Impl, d_handleElement_List, d_handleElement_Delete,
					d_handleElement_Wall, d_handleElement_Slab, d_handleElement_Roof, d_handleElement_Shell,
					d_handleElement_Door, d_handleElement_Window, d_handleElement_Skylight, d_handleElement_Lamp,
					d_handleElement_Beam, d_handleElement_Column, d_handleElement_Object, d_handleElement_Opening,
					d_handleElement_Zone, d_handleElement_Request);
			}

			customDataHandler = InitCustomDataHandler();
			if (customDataHandler != null)
			{
				// Both custom data callbacks wrap the native request in an HTTPRequestCallback and
				// forward the type, module, data and its length unchanged. The handler's return
				// value goes back to native code.
				d_customDataHandlerAddonData = (aRequest, aType, aModule, aDataToSet, aDataLength) =>
				{
					HTTPRequestCallback callback = new HTTPRequestCallback(aRequest);
					return customDataHandler.HandleAddonData(callback, aType, aModule, aDataToSet, aDataLength);
				};
				d_customDataHandlerProjectData = (aRequest, aType, aModule, aDataToSet, aDataLength) =>
				{
					HTTPRequestCallback callback = new HTTPRequestCallback(aRequest);
					return customDataHandler.HandleProjectData(callback, aType, aModule, aDataToSet, aDataLength);
				};
				// Project data is passed before add-on data, the reverse of the order the
				// delegates were built in.
				SolveriaCommon.AddonBase_RegisterCustomDataHandler(m_Impl, d_customDataHandlerProjectData, d_customDataHandlerAddonData);
			}

			// Called last, after every registration above has been made against the same handle.
			SolveriaCommon.AddonBase_InitServer(GetImpl(), aPort, aPortRange);
		}

		/// <summary>
		/// Native code receives the command's int value; AddonCommand lists the fixed values.
		/// </summary>
		public void ExecuteAddonCommand(AddonCommand aCommandID)
		{
			SolveriaCommon.AddonBase_ExecuteAddonCommand(GetImpl(), (int)aCommandID);
		}
		public void ExecuteAddonCustomCommand(string aCommandText)
		{
			SolveriaCommon.AddonBase_ExecuteAddonCustomCommand(GetImpl(), aCommandText);
		}
		/// <summary>
		/// Here the title is an int rather than text, unlike the OnAlert hook.
		/// </summary>
		public void ShowAlert(int aTitle, string aText)
		{
			SolveriaCommon.AddonBase_ShowAlert(GetImpl(), aTitle, aText);
		}
		public void ShowWarning(string aText)
		{
			SolveriaCommon.AddonBase_ShowWarning(GetImpl(), aText);
		}
		public void ShowCefWindow()
		{
			SolveriaCommon.AddonBase_ShowCefWindow(GetImpl());
		}
		public void CloseCefWindow()
		{
			SolveriaCommon.AddonBase_CloseCefWindow(GetImpl());
		}
		public void TestNetworkConnectivity(string aURL)
		{
			SolveriaCommon.AddonBase_TestNetworkConnectivity(GetImpl(), aURL);
		}
		/// <summary>
		/// The selection data pointer is passed through without being read.
		/// </summary>
		public void SelectionChanged(IntPtr aData)
		{
			SolveriaCommon.AddonBase_SelectionChanged(GetImpl(), aData);
		}
		public void ProjectSettingsChanged(bool aPossibly)
		{
			SolveriaCommon.AddonBase_ProjectSettingsChanged(GetImpl(), aPossibly);
		}
		public void ProjectOpened()
		{
			SolveriaCommon.AddonBase_ProjectOpened(GetImpl());
		}
		public void ProjectClosed()
		{
			SolveriaCommon.AddonBase_ProjectClosed(GetImpl());
		}
		public string GetUID()
		{
			return SolveriaCommon.AddonBase_GetUID(GetImpl());
		}

		/// <summary>
		/// The default hooks below do nothing or report a fixed outcome, so any real behaviour
		/// needs an override.
		/// </summary>
		protected virtual void ProcessCompleted()
		{
		}
		/// <summary>
		/// Completes with -1, so by default no credentials are supplied.
		/// </summary>
		protected virtual void GetCredentialsForRealm(string aResourceURI, bool aIsProxy, string aRealm, int aLastError, StringsCompletedCallback aCallback)
		{
			aCallback.Completed(-1);
		}
		/// <summary>
		/// Completes with 0 without reading the directory.
		/// </summary>
		protected virtual void ProcessFilesOfDirectory(string aPath, StringCompletedCallback aCallback)
		{
			aCallback.Completed(0);
		}
		/// <summary>
		/// The base returns -10000 for every message.
		/// </summary>
		protected virtual int HandleCustomUserMessage(int aCommand, int paramh, IntPtr aParaml)
		{
			return -10000;
		}
		protected virtual StatusHandler InitStatusHandler()
		{
			return null;
		}
		protected virtual RequestsHandler InitRequestsHandler()
		{
			return null;
		}
		protected virtual IAttributeHandler InitAttributeHandler()
		{
			return null;
		}
		protected virtual Handlers.IElementHandler InitElementHandler()
		{
			return null;
		}
		protected virtual CustomDataHandler InitCustomDataHandler()
		{
			return null;
		}
		/// <summary>
		/// Receives the list created in the constructor; the base version adds nothing to it.
		/// </summary>
		protected virtual void InitHandlers(ref List<AddonHandlerBase> handlers)
		{
		}
		/// <summary>
		/// The base returns true to d_handleFinished.
		/// </summary>
		protected virtual bool AddonFinished()
		{
			return true;
		}
		protected virtual ProgressWindow CreateProgressWindow(IntPtr mainWindow)
		{
			return null;
		}
		/// <summary>
		/// The only factory here with a non-null default. Returning null from an override makes the
		/// settings callbacks answer -1 and the offset query return false.
		/// </summary>
		protected virtual ProjectSettings CreateProjectSettings()
		{
			return new ProjectSettingsMemory();
		}
		/// <summary>
		/// The native caller receives 0 for this default.
		/// </summary>
		protected virtual ApprovalResult OnApproval(string aTitle, string aText)
		{
			return ApprovalResult.EUseDefaultDialog;
		}
		/// <summary>
		/// Alert, warning and DoEvents hooks all return false in the base class.
		/// </summary>
		protected virtual bool OnAlert(string aTitle, string aText)
		{
			return false;
		}
		protected virtual bool OnWarning(string aText)
		{
			return false;
		}
		protected virtual bool OnDoEvents()
		{
			return false;
		}

		/// <summary>
		/// Serializes the input compactly, runs the plugin natively and parses the JSON reply. A
		/// top-level error key raises PluginException with the plugin name, input, error text and
		/// full reply; otherwise the reply is returned. A reply that is not a JSON object makes
		/// JObject.Parse throw.
		/// </summary>
		public JObject ExecutePlugin(string plugin, JObject inputData)
		{
			string input = inputData.ToString(Formatting.None);
			JObject result = JObject.Parse(SolveriaCommon.AddonBase_ExecutePlugin(m_Impl, plugin, input));
			JToken error;
			if (result.TryGetValue("error", out error))
				throw new PluginException(plugin, inputData, error.ToString(), result);
			return result;
		}
		/// <summary>
		/// Works like the JObject overload but forwards the caller's text as is; the input text is
		/// parsed only to build the exception when the reply carries an error.
		/// </summary>
		public JObject ExecutePlugin(string plugin, string inputSerializedJsonData)
		{
			JObject result = JObject.Parse(SolveriaCommon.AddonBase_ExecutePlugin(m_Impl, plugin, inputSerializedJsonData));
			JToken error;
			if (result.TryGetValue("error", out error))
				throw new PluginException(plugin, JObject.Parse(inputSerializedJsonData), error.ToString(), result);
			return result;
		}
		/// <summary>
		/// The native result is returned unchanged.
		/// </summary>
		public bool PreprocessDirectory(string aPath)
		{
			return SolveriaCommon.AddonBase_PreprocessDirectory(m_Impl, aPath);
		}
		/// <summary>
		/// The path, title and delete flag are forwarded, and the native string result is returned.
		/// </summary>
		public string DecorateIfcExport(string exportedIfcFilePath, string progressTitle, bool deleteInputFile)
		{
			return SolveriaCommon.AddonBase_DecorateIfcExport(m_Impl, exportedIfcFilePath, progressTitle, deleteInputFile);
		}

		/// <summary>
		/// Backs d_psGetCoordinateSystemOffset. Without settings it returns false and a
		/// default-initialised point.
		/// </summary>
		private bool GetCoordinateSystemOffset(out TPoint3D point)
		{
			if (projectSettings == null)
			{
				point = default(TPoint3D);
				return false;
			}
			return projectSettings.GetCoordinateSystemOffset(out point);
		}
		/// <summary>
		/// Parses the native string, lets the status handler fill it by reference, and writes it
		/// back compactly, returning the handler's bool. It is registered only when a status
		/// handler exists. Exceptions here are not routed through ThrowException, unlike
		/// DoSetSelection.
		/// </summary>
		private bool DoGetSelection(ref string aOutputValue, bool withDetails)
		{
			JObject json = JObject.Parse(aOutputValue);
			bool result = statusHandler.GetSelection(ref json, withDetails);
			aOutputValue = json.ToString(Formatting.None);
			return result;
		}
		/// <summary>
		/// Exceptions from parsing or from the handler are passed to ThrowException with their
		/// message and HResult.
		/// </summary>
		private void DoSetSelection(ref string aInputValue)
		{
			try
			{
				JObject json = JObject.Parse(aInputValue);
				statusHandler.SetSelection(json);
			}
			catch (Exception e)
			{
				SolveriaCommon.ThrowException(e.Message, e.HResult);
			}
		}
		/// <summary>
		/// Uses the same parse, fill and reserialize round trip as DoGetSelection, here for pens.
		/// </summary>
		private bool DoGetPens(ref string aOutputValue)
		{
			JObject json = JObject.Parse(aOutputValue);
			bool result = statusHandler.GetPens(ref json);
			aOutputValue = json.ToString(Formatting.None);
			return result;
		}
		/// <summary>
		/// Uses the same JSON round trip, here for add-on info.
		/// </summary>
		private bool DoGetAddonInfo(ref string aOutputValue)
		{
			JObject json = JObject.Parse(aOutputValue);
			bool result = statusHandler.GetAddonInfo(ref json);
			aOutputValue = json.ToString(Formatting.None);
			return result;
		}
		/// <summary>
		/// Uses the same JSON round trip, here for localization info.
		/// </summary>
		private bool DoGetLocalizationInfo(ref string aOutputValue)
		{
			JObject json = JObject.Parse(aOutputValue);
			bool result = statusHandler.GetLocalizationInfo(ref json);
			aOutputValue = json.ToString(Formatting.None);
			return result;
		}
		/// <summary>
		/// On failure the output JSON holds the message, the stack trace (the inner exception's
		/// when one exists) and the HResult. The method returns 0 in both cases, so a caller can
		/// detect failure only by the error field in that JSON.
		/// </summary>
		private int DoHandleAttribute(int aAttributeType, string attributeId, int aProperties, ref string aSerialziedJson)
		{
			try
			{
				JObject json;
				attributeHandler.HandleAttribute((AttributeType)aAttributeType, attributeId, (AttributeProperty)aProperties, out json);
				aSerialziedJson = json.ToString(Formatting.None);
			}
			catch (Exception e)
			{
				aSerialziedJson = new JObject
				{
					["message"] = e.Message,
					["stack_trace"] = e.InnerException != null ? e.InnerException.StackTrace : e.StackTrace,
					["error"] = e.HResult
				}.ToString(Formatting.None);
			}
			return 0;
		}
		/// <summary>
		/// Writes the same error JSON as DoHandleAttribute, but a failure also returns the HResult,
		/// or -5 when that is zero.
		/// </summary>
		private int DoHandleAttributes(int aAttributeType, int aProperties, ref string aSerialziedJson)
		{
			try
			{
				JObject json;
				attributeHandler.HandleAttributes((AttributeType)aAttributeType, (AttributeProperty)aProperties, out json);
				aSerialziedJson = json.ToString(Formatting.None);
			}
			catch (Exception e)
			{
				aSerialziedJson = new JObject
				{
					["message"] = e.Message,
					["stack_trace"] = e.InnerException != null ? e.InnerException.StackTrace : e.StackTrace,
					["error"] = e.HResult
				}.ToString(Formatting.None);
				return e.HResult != 0 ? e.HResult : -5;
			}
			return 0;
		}

		/// <summary>
		/// Typed command ids for ExecuteAddonCommand. The private constructor limits the set to the
		/// static instances below, each pairing the int sent to native code with a display name.
		/// </summary>
		public class AddonCommand : AdvancedEnum
		{
			private AddonCommand(int aValue, string aName) :
				base(aValue, aName)
			{
			}

			public static readonly AddonCommand NoCommand				= new AddonCommand(0, "No Command");
			public static readonly AddonCommand Materials				= new AddonCommand(2932489, "Materials");
			public static readonly AddonCommand RALs					= new AddonCommand(984373, "RALs");
			public static readonly AddonCommand Sandwiches				= new AddonCommand(7163747, "Sandwiches");
			public static readonly AddonCommand Objects					= new AddonCommand(23290093, "Objects");
			public static readonly AddonCommand Cadastre				= new AddonCommand(8129215, "Cadastre");
			public static readonly AddonCommand CADDetails				= new AddonCommand(475612, "CAD Details");
			public static readonly AddonCommand SigningTool				= new AddonCommand(7845648, "Signing Tool");
			public static readonly AddonCommand Settings				= new AddonCommand(7456784, "Settings");
			public static readonly AddonCommand WindLoad				= new AddonCommand(45849363, "Wind Load");
			public static readonly AddonCommand DimensionRound			= new AddonCommand(841537, "Dimension Round");
			public static readonly AddonCommand DimensionCancelRound	= new AddonCommand(841538, "Dimension Round Cancel");
			public static readonly AddonCommand DataVerification		= new AddonCommand(841539, "Data Verification");
			public static readonly AddonCommand Reports					= new AddonCommand(841540, "Reports");
			public static readonly AddonCommand Help					= new AddonCommand(9246790, "Help");
		}

		/// <summary>
		/// These values are the ints that d_showApproval returns to native code.
		/// </summary>
		public enum ApprovalResult
		{
			EUseDefaultDialog	= 0,
			EApproved			= 1,
			EDisapproved		= 2
		}
	}
}
