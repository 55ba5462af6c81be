/*
 * Stand-in for the native core SolveRia_Common (the maker's library behind MelroBex); this is
 * not the maker's code. It keeps the callbacks registered by MelroBex and plays the catalogue
 * window without a window and without a server: the addon's config file (`key=value` lines,
 * given to Config_Initialize) names the catalogue folder (`catalogue`), the language (`lang`)
 * and a proxy (`proxy`); a module whose folder `<catalogue>/<module id>/` exists is "downloaded"
 * by copying that folder into a new temporary folder handed to ProcessFilesOfDirectory.
 * Strings follow the P/Invoke table of MelroBex: LPWStr is UTF-16, LPStr is char*, a returned
 * BStr is malloc'd with a 4-byte byte-length prefix (as Mono frees it).
 * Everything it does is printed to stdout, flushed after each line.
 */
#define _XOPEN_SOURCE 700
#include <dirent.h>
#include <ftw.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;

/* ---- strings ---- */

static void say(const char *aFormat, ...)
{
	va_list args;
	va_start(args, aFormat);
	fputs("SolveRia: ", stdout);
	vprintf(aFormat, args);
	fputc('\n', stdout);
	fflush(stdout);
	va_end(args);
}

static size_t w16len(const wchar16 *aText)
{
	size_t n = 0;
	while (aText && aText[n])
		n++;
	return n;
}

static char *utf16_to_utf8(const wchar16 *aText)
{
	size_t n = w16len(aText);
	char *out = malloc(n * 3 + 1), *o = out;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = aText[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && aText[i + 1] >= 0xDC00 && aText[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (aText[++i] - 0xDC00);
		if (c < 0x80)
			*o++ = (char)c;
		else if (c < 0x800) {
			*o++ = (char)(0xC0 | (c >> 6));
			*o++ = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			*o++ = (char)(0xE0 | (c >> 12));
			*o++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*o++ = (char)(0x80 | (c & 0x3F));
		} else {
			*o++ = (char)(0xF0 | (c >> 18));
			*o++ = (char)(0x80 | ((c >> 12) & 0x3F));
			*o++ = (char)(0x80 | ((c >> 6) & 0x3F));
			*o++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*o = 0;
	return out;
}

/* UTF-8 to UTF-16 into aOut (room for strlen(aText) + 1 units); returns the length */
static size_t utf8_to_utf16(const char *aText, wchar16 *aOut)
{
	const unsigned char *s = (const unsigned char *)aText;
	size_t n = 0;
	while (*s) {
		uint32_t c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		while (more-- > 0 && (*s & 0xC0) == 0x80)
			c = (c << 6) | (*s++ & 0x3F);
		if (c >= 0x10000) {
			aOut[n++] = (wchar16)(0xD800 + ((c - 0x10000) >> 10));
			aOut[n++] = (wchar16)(0xDC00 + ((c - 0x10000) & 0x3FF));
		} else
			aOut[n++] = (wchar16)c;
	}
	aOut[n] = 0;
	return n;
}

static wchar16 *utf8_to_utf16_new(const char *aText)
{
	wchar16 *out = malloc((strlen(aText) + 1) * sizeof(wchar16));
	utf8_to_utf16(aText, out);
	return out;
}

static wchar16 *bstr_new(const char *aText)
{
	char *block = malloc(4 + (strlen(aText) + 1) * sizeof(wchar16));
	wchar16 *data = (wchar16 *)(block + 4);
	uint32_t bytes = (uint32_t)(utf8_to_utf16(aText, data) * sizeof(wchar16));
	memcpy(block, &bytes, 4);
	return data;
}

static void bstr_free(wchar16 *aText)
{
	if (aText)
		free((char *)aText - 4);
}

static char *read_file(const char *aPath)
{
	FILE *f = fopen(aPath, "rb");
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	long size = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *text = malloc(size + 1);
	text[fread(text, 1, size, f)] = 0;
	fclose(f);
	return text;
}

static bool is_dir(const char *aPath)
{
	struct stat st;
	return stat(aPath, &st) == 0 && S_ISDIR(st.st_mode);
}

/* ---- config ---- */

static char *gConfigFile;

typedef struct { char *file; } Config;

/* the value of aKey in the config file (`key=value` lines), malloc'd, or NULL */
static char *config_value(const char *aFile, const char *aKey)
{
	char *text = aFile ? read_file(aFile) : NULL, *value = NULL;
	if (!text)
		return NULL;
	for (char *line = strtok(text, "\r\n"); line && !value; line = strtok(NULL, "\r\n")) {
		char *eq = strchr(line, '=');
		if (!eq)
			continue;
		char *k = line, *v = eq + 1, *e = eq;
		while (*k == ' ' || *k == '\t')
			k++;
		while (e > k && (e[-1] == ' ' || e[-1] == '\t'))
			e--;
		if ((size_t)(e - k) != strlen(aKey) || strncmp(k, aKey, e - k) != 0)
			continue;
		while (*v == ' ' || *v == '\t')
			v++;
		e = v + strlen(v);
		while (e > v && (e[-1] == ' ' || e[-1] == '\t'))
			e--;
		*e = 0;
		value = strdup(v);
	}
	free(text);
	return value;
}

EXPORT void Config_Initialize(const wchar16 *aConfigFile)
{
	free(gConfigFile);
	gConfigFile = utf16_to_utf8(aConfigFile);
	say("config file %s", gConfigFile);
}

EXPORT Config *Config_Create(void)
{
	Config *config = malloc(sizeof(Config));
	config->file = gConfigFile ? strdup(gConfigFile) : NULL;
	return config;
}

EXPORT void Config_Delete(Config *aConfig)
{
	free(aConfig->file);
	free(aConfig);
}

EXPORT wchar16 *Config_GetProperty(Config *aConfig, const wchar16 *aProperty)
{
	char *key = utf16_to_utf8(aProperty), *value = config_value(aConfig->file, key);
	wchar16 *result = bstr_new(value ? value : "");
	free(key);
	free(value);
	return result;
}

/* ---- localization ---- */

#pragma pack(push, 1)
typedef struct {
	wchar16 iShortCode[3];
	wchar16 iFullCode[6];
	wchar16 iDisplayName[64];
	int32_t iWindowsId;
	wchar16 iOSXId[32];
} LangInfo;
#pragma pack(pop)

/* the core's string tables are not here: a code stands for itself */
EXPORT wchar16 *LocalizationManager_GetCode(const char *aCode)
{
	return bstr_new(aCode ? aCode : "");
}

static void copy_code(wchar16 *aTarget, size_t aSize, const char *aCode)
{
	size_t i = 0;
	for (; i + 1 < aSize && aCode[i]; i++)
		aTarget[i] = (unsigned char)aCode[i];
	aTarget[i] = 0;
}

/* the language given by aIdentificator, else the `lang` of the config, else the system's (LANG) */
EXPORT void LocalizationManager_GetLang(LangInfo *aInfo, const wchar16 *aIdentificator)
{
	char *lang = aIdentificator ? utf16_to_utf8(aIdentificator) : config_value(gConfigFile, "lang");
	if (!lang || !*lang) {
		free(lang);
		lang = strdup(getenv("LANG") && strlen(getenv("LANG")) >= 2 ? getenv("LANG") : "en");
	}
	char full[6] = { 0 };
	for (int i = 0; i < 5 && lang[i] && lang[i] != '.' && lang[i] != '@'; i++)
		full[i] = lang[i] == '_' ? '-' : lang[i];
	char shortCode[3] = { full[0], full[1], 0 };
	memset(aInfo, 0, sizeof(LangInfo));
	copy_code(aInfo->iShortCode, 3, shortCode);
	copy_code(aInfo->iFullCode, 6, full);
	free(lang);
}

/* ---- exceptions, project settings ---- */

typedef void (*Exception_Handler)(const char *, int, const wchar16 *);
typedef void (*ProjectSettings_SyncFromSystem)(int aStringCompletable);
typedef void (*ProjectSettings_SaveToSystem)(const wchar16 *aSerializedData, int aIntCompletable);
typedef bool (*ProjectSettings_GetCoordinateSystemOffset)(void *aTarget);

static Exception_Handler gExceptionHandler;
static ProjectSettings_SyncFromSystem gSyncFromSystem;
static ProjectSettings_SaveToSystem gSaveToSystem;
static ProjectSettings_GetCoordinateSystemOffset gGetOffset;

EXPORT void RegisterExceptionHandler(Exception_Handler aHandler)
{
	gExceptionHandler = aHandler;
}

EXPORT void InitProjectSettings(ProjectSettings_SyncFromSystem aSyncFromSystem, ProjectSettings_SaveToSystem aSaveToSystem,
                                ProjectSettings_GetCoordinateSystemOffset aGetOffset)
{
	gSyncFromSystem = aSyncFromSystem;
	gSaveToSystem = aSaveToSystem;
	gGetOffset = aGetOffset;
}

/* ---- completables: the answer of a callback, given back through CompleteCallback_* ---- */

typedef struct Completable {
	int id;
	bool completed;
	int code;
	char *result1, *result2;
	struct Completable *next;
} Completable;

static Completable *gCompletables;
static int gNextCompletableId = 1;
static pthread_mutex_t gCompletablesLock = PTHREAD_MUTEX_INITIALIZER;

static Completable *completable_new(void)
{
	Completable *c = calloc(1, sizeof(Completable));
	pthread_mutex_lock(&gCompletablesLock);
	c->id = gNextCompletableId++;
	c->next = gCompletables;
	gCompletables = c;
	pthread_mutex_unlock(&gCompletablesLock);
	return c;
}

static void completable_delete(Completable *aCompletable)
{
	pthread_mutex_lock(&gCompletablesLock);
	for (Completable **p = &gCompletables; *p; p = &(*p)->next)
		if (*p == aCompletable) {
			*p = aCompletable->next;
			break;
		}
	pthread_mutex_unlock(&gCompletablesLock);
	free(aCompletable->result1);
	free(aCompletable->result2);
	free(aCompletable);
}

/* a completable no longer waited for (e.g. completed by a finalizer later) is ignored */
static void complete(int aCompletableId, int aResultCode, const wchar16 *aResult1, const wchar16 *aResult2)
{
	pthread_mutex_lock(&gCompletablesLock);
	for (Completable *c = gCompletables; c; c = c->next)
		if (c->id == aCompletableId && !c->completed) {
			c->completed = true;
			c->code = aResultCode;
			c->result1 = aResult1 ? utf16_to_utf8(aResult1) : NULL;
			c->result2 = aResult2 ? utf16_to_utf8(aResult2) : NULL;
		}
	pthread_mutex_unlock(&gCompletablesLock);
}

EXPORT void CompleteCallback_Int(int aCompletableId, int aResultCode)
{
	complete(aCompletableId, aResultCode, NULL, NULL);
}

EXPORT void CompleteCallback_String(int aCompletableId, int aResultCode, const wchar16 *aResult)
{
	complete(aCompletableId, aResultCode, aResult, NULL);
}

EXPORT void CompleteCallback_Strings(int aCompletableId, int aResultCode, const wchar16 *aResult1, const wchar16 *aResult2)
{
	complete(aCompletableId, aResultCode, aResult1, aResult2);
}

/* ---- addon ---- */

typedef struct {
	int32_t major;
	int32_t minor;
	int32_t build;
} BTVersion;

typedef struct {
	const wchar16 *iTitle;
	int32_t iPhases;
	double iValue, iMinValue, iMaxValue;
} ProgressWindowInfo;
enum { KCommandShow, KCommandNewPhase, KCommandSetValue, KCommandHide };
typedef int (*ProgressWindowHandler_HandleCommand)(ProgressWindowInfo *aWindow, int aCommand);

typedef void (*AddonBaseCB_ProcessCompleted)(void);
typedef void (*AddonBaseCB_GetCredentialsForRealm)(const wchar16 *aResourceURI, bool aIsProxy, const wchar16 *aRealm, int aLastError, int aCallable);
typedef void (*AddonBaseCB_ProcessFilesOfDirectory)(const wchar16 *aPath, int aCallable);
typedef int (*AddonBaseCB_HandleCustomUserMessage)(int aCommand, int aParamh, void *aParaml);
typedef bool (*AddonBaseCB_Finished)(void);
typedef ProgressWindowHandler_HandleCommand (*AddonBaseCB_InitProgressWindow)(void *aMainWindow);
typedef int (*AddonBaseCB_ShowApproval)(const wchar16 *aText, const wchar16 *aTitle);
typedef bool (*AddonBaseCB_ShowAlert)(const wchar16 *aText, const wchar16 *aTitle);
typedef bool (*AddonBaseCB_ShowWarning)(const wchar16 *aText);
typedef bool (*AddonBaseCB_DoEvents)(void);
typedef bool (*AddonBaseCB_UndoableOperation)(void *aOperation);

typedef bool (*StatusHandler_DoGetJson)(wchar16 **aOutputValue);
typedef bool (*StatusHandler_DoGetSelection)(wchar16 **aOutputValue, bool aWithDetails);
typedef void (*StatusHandler_DoSetSelection)(wchar16 **aInputValue);
typedef void (*StatusHandler_ReloadLocalizations)(void);

typedef struct {
	bool executeRequestsInMainThread, processDownloadInMainThread;
	int periodicCheckIntervalS;
	BTVersion version;
	AddonBaseCB_ProcessCompleted processCompleted;
	AddonBaseCB_GetCredentialsForRealm getCredentialsForRealm;
	AddonBaseCB_ProcessFilesOfDirectory processFilesOfDirectory;
	AddonBaseCB_HandleCustomUserMessage handleCustomUserMessage;
	AddonBaseCB_Finished finished;
	AddonBaseCB_InitProgressWindow initProgressWindow;
	AddonBaseCB_ShowApproval showApproval;
	AddonBaseCB_ShowAlert showAlert;
	AddonBaseCB_ShowWarning showWarning;
	AddonBaseCB_DoEvents doEvents;
	AddonBaseCB_UndoableOperation undoableOperation;

	StatusHandler_DoGetSelection getSelection;
	StatusHandler_DoSetSelection setSelection;
	StatusHandler_DoGetJson getPens, getAddonInfo, getLocalizationInfo;
	StatusHandler_ReloadLocalizations reloadLocalizations;

	void *serverWindow;
	char *software, *brand, *serverAddress;
	bool hideOnClose;
	int port, portRange;
	bool projectOpen;
} Addon;

EXPORT Addon *AddonBase_Create(bool aExecuteRequestsInMainThread, bool aProcessDownloadInMainThread, int aPeriodicCheckIntervalS,
                               BTVersion aVersion, AddonBaseCB_ProcessCompleted aProcessCompleted,
                               AddonBaseCB_GetCredentialsForRealm aGetCredentialsForRealm,
                               AddonBaseCB_ProcessFilesOfDirectory aProcessFilesOfDirectory,
                               AddonBaseCB_HandleCustomUserMessage aHandleCustomUserMessage, AddonBaseCB_Finished aFinished,
                               AddonBaseCB_InitProgressWindow aInitProgressWindow, AddonBaseCB_ShowApproval aShowApproval,
                               AddonBaseCB_ShowAlert aShowAlert, AddonBaseCB_ShowWarning aShowWarning,
                               AddonBaseCB_DoEvents aDoEvents, AddonBaseCB_UndoableOperation aOperation)
{
	Addon *a = calloc(1, sizeof(Addon));
	a->executeRequestsInMainThread = aExecuteRequestsInMainThread;
	a->processDownloadInMainThread = aProcessDownloadInMainThread;
	a->periodicCheckIntervalS = aPeriodicCheckIntervalS;
	a->version = aVersion;
	a->processCompleted = aProcessCompleted;
	a->getCredentialsForRealm = aGetCredentialsForRealm;
	a->processFilesOfDirectory = aProcessFilesOfDirectory;
	a->handleCustomUserMessage = aHandleCustomUserMessage;
	a->finished = aFinished;
	a->initProgressWindow = aInitProgressWindow;
	a->showApproval = aShowApproval;
	a->showAlert = aShowAlert;
	a->showWarning = aShowWarning;
	a->doEvents = aDoEvents;
	a->undoableOperation = aOperation;
	say("addon %d.%d.%d created", aVersion.major, aVersion.minor, aVersion.build);
	return a;
}

EXPORT void AddonBase_Delete(Addon *aAddon)
{
	free(aAddon->software);
	free(aAddon->brand);
	free(aAddon->serverAddress);
	free(aAddon);
}

static char *strdup_or_null(const char *aText)
{
	return aText ? strdup(aText) : NULL;
}

/* no window: only the arguments are kept */
EXPORT void AddonBase_InitAddon(Addon *aAddon, void *aAddonServerWindow, const char *aAddonSoftware, const char *aBrand,
                                const char *aServerAddress, bool aHideOnClose)
{
	aAddon->serverWindow = aAddonServerWindow;
	aAddon->software = strdup_or_null(aAddonSoftware);
	aAddon->brand = strdup_or_null(aBrand);
	aAddon->serverAddress = strdup_or_null(aServerAddress);
	aAddon->hideOnClose = aHideOnClose;
}

/* no server: only the arguments are kept */
EXPORT void AddonBase_InitServer(Addon *aAddon, int aPort, int aPortRange)
{
	aAddon->port = aPort;
	aAddon->portRange = aPortRange;
}

EXPORT void AddonBase_RegisterStatusHandler(Addon *aAddon, StatusHandler_DoGetSelection aGetSelection,
                                            StatusHandler_DoSetSelection aSetSelection, StatusHandler_DoGetJson aGetPens,
                                            StatusHandler_DoGetJson aGetAddonInfo, StatusHandler_DoGetJson aGetLocalizationInfo,
                                            StatusHandler_ReloadLocalizations aReloadLocalizations)
{
	aAddon->getSelection = aGetSelection;
	aAddon->setSelection = aSetSelection;
	aAddon->getPens = aGetPens;
	aAddon->getAddonInfo = aGetAddonInfo;
	aAddon->getLocalizationInfo = aGetLocalizationInfo;
	aAddon->reloadLocalizations = aReloadLocalizations;
}

EXPORT void AddonBase_ProjectOpened(Addon *aAddon)
{
	aAddon->projectOpen = true;
}

EXPORT void AddonBase_ProjectClosed(Addon *aAddon)
{
	aAddon->projectOpen = false;
}

EXPORT void AddonBase_CloseCefWindow(Addon *aAddon)
{
	say("catalogue window closed");
}

/* the downloaded folder is ready as it is */
EXPORT bool AddonBase_PreprocessDirectory(Addon *aAddon, const wchar16 *aPath)
{
	char *path = utf16_to_utf8(aPath);
	bool ready = is_dir(path);
	free(path);
	return ready;
}

EXPORT void AddonBase_ExecuteAddonCustomCommand(Addon *aAddon, const wchar16 *aCommandID)
{
	char *command = utf16_to_utf8(aCommandID);
	say("custom command %s", command);
	free(command);
}

/* ---- the catalogue window ---- */

static const struct { int id; const char *name; } kModules[] = {
	{ 2932489, "Materials" }, { 984373, "RALs" }, { 7163747, "Sandwiches" }, { 23290093, "Objects" },
	{ 8129215, "Cadastre" }, { 475612, "CAD Details" }, { 7845648, "Signing Tool" }, { 7456784, "Settings" },
	{ 45849363, "Wind Load" }, { 841537, "Dimension Round" }, { 841538, "Dimension Round Cancel" },
	{ 841539, "Data Verification" }, { 841540, "Reports" }, { 9246790, "Help" },
};
enum { KSettings = 7456784 };

static const char *module_name(int aId)
{
	for (size_t i = 0; i < sizeof(kModules) / sizeof(kModules[0]); i++)
		if (kModules[i].id == aId)
			return kModules[i].name;
	return "module";
}

static char *path_join(const char *aDir, const char *aName)
{
	char *path = malloc(strlen(aDir) + strlen(aName) + 2);
	sprintf(path, "%s/%s", aDir, aName);
	return path;
}

static int copy_folder(const char *aSource, const char *aTarget)
{
	DIR *dir = opendir(aSource);
	struct dirent *entry;
	int files = 0;
	if (!dir)
		return 0;
	while ((entry = readdir(dir))) {
		if (!strcmp(entry->d_name, ".") || !strcmp(entry->d_name, ".."))
			continue;
		char *from = path_join(aSource, entry->d_name), *to = path_join(aTarget, entry->d_name);
		if (is_dir(from)) {
			mkdir(to, 0755);
			files += copy_folder(from, to);
		} else {
			FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
			char buffer[65536];
			size_t n;
			while (out && (n = fread(buffer, 1, sizeof(buffer), in)) > 0)
				fwrite(buffer, 1, n, out);
			if (out) {
				fclose(out);
				files++;
			}
			if (in)
				fclose(in);
		}
		free(from);
		free(to);
	}
	closedir(dir);
	return files;
}

static int remove_entry(const char *aPath, const struct stat *aStat, int aFlag, struct FTW *aFtw)
{
	return remove(aPath);
}

/* asks the status handler for aGetter's JSON; prints it under aWhat */
static void print_status_json(StatusHandler_DoGetJson aGetter, const char *aWhat)
{
	if (!aGetter)
		return;
	wchar16 *value = bstr_new("{}");
	bool ok = aGetter(&value);
	char *json = utf16_to_utf8(value);
	say("%s%s: %s", aWhat, ok ? "" : " (not given)", json);
	free(json);
	bstr_free(value);
}

static void settings_module(Addon *aAddon, const char *aFolder)
{
	Completable *read = completable_new();
	if (gSyncFromSystem)
		gSyncFromSystem(read->id);
	if (read->completed)
		say("project settings (%d): %s", read->code, read->result1 ? read->result1 : "");
	else
		say("project settings: no answer");
	completable_delete(read);

	char *file = aFolder ? path_join(aFolder, "project_settings.json") : NULL;
	char *json = file ? read_file(file) : NULL;
	if (json && gSaveToSystem) {
		Completable *save = completable_new();
		wchar16 *data = utf8_to_utf16_new(json);
		gSaveToSystem(data, save->id);
		if (save->completed)
			say("project settings saved from %s (%d)", file, save->code);
		else
			say("project settings from %s: no answer", file);
		if (save->completed && save->code >= 0 && aAddon->reloadLocalizations)
			aAddon->reloadLocalizations();
		free(data);
		completable_delete(save);
	}
	free(json);
	free(file);
}

static void download_module(Addon *aAddon, int aId, const char *aFolder)
{
	char *proxy = config_value(gConfigFile, "proxy");
	if (proxy && *proxy && aAddon->getCredentialsForRealm) {
		Completable *login = completable_new();
		wchar16 *uri = utf8_to_utf16_new(proxy), *realm = utf8_to_utf16_new("proxy");
		aAddon->getCredentialsForRealm(uri, true, realm, 0, login->id);
		free(uri);
		free(realm);
		bool granted = login->completed && login->code >= 0;
		say(granted ? "proxy %s: logged in as %s" : "proxy %s: no credentials, download stopped", proxy,
		    login->result1 ? login->result1 : "");
		completable_delete(login);
		if (!granted) {
			free(proxy);
			return;
		}
	}
	free(proxy);

	const char *tmp = getenv("TMPDIR") && *getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp";
	char *download = malloc(strlen(tmp) + 32);
	sprintf(download, "%s/download-XXXXXX", tmp);
	if (!mkdtemp(download)) {
		say("no download folder in %s", tmp);
		free(download);
		return;
	}
	ProgressWindowHandler_HandleCommand progress = aAddon->initProgressWindow ? aAddon->initProgressWindow(aAddon->serverWindow) : NULL;
	wchar16 *title = utf8_to_utf16_new(module_name(aId)), *phase = utf8_to_utf16_new("Downloading");
	ProgressWindowInfo window = { title, 1, 0, 0, 1 };
	if (progress) {
		progress(&window, KCommandShow);
		window.iTitle = phase;
		progress(&window, KCommandNewPhase);
		progress(&window, KCommandSetValue);
	}
	int files = copy_folder(aFolder, download);
	if (progress) {
		window.iValue = 1;
		progress(&window, KCommandSetValue);
		progress(&window, KCommandHide);
	}
	free(title);
	free(phase);
	say("downloaded %d file(s) of %s into %s", files, module_name(aId), download);

	Completable *process = completable_new();
	wchar16 *path = utf8_to_utf16_new(download);
	if (aAddon->processFilesOfDirectory)
		aAddon->processFilesOfDirectory(path, process->id);
	free(path);
	if (process->completed) {
		say("completed %d %s", process->code, process->result1 ? process->result1 : "");
		if (aAddon->processCompleted)
			aAddon->processCompleted();
	} else
		say("processing of %s: no answer", download);
	completable_delete(process);
	nftw(download, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
	free(download);
}

EXPORT void AddonBase_ExecuteAddonCommand(Addon *aAddon, int aCommandID)
{
	say("opening %s (%d)", module_name(aCommandID), aCommandID);
	print_status_json(aAddon->getAddonInfo, "addon info");

	char *catalogue = config_value(gConfigFile, "catalogue");
	if (catalogue && !*catalogue) {
		free(catalogue);
		catalogue = NULL;
	}
	char number[16];
	sprintf(number, "%d", aCommandID);
	char *folder = catalogue ? path_join(catalogue, number) : NULL;
	if (aCommandID == KSettings)
		settings_module(aAddon, folder);
	else if (folder && is_dir(folder))
		download_module(aAddon, aCommandID, folder);
	else
		say("opened %s (%d)", module_name(aCommandID), aCommandID);
	free(folder);
	free(catalogue);
}
