/*
 * Looks up localized strings by code and reads the current language through SolveriaCommon,
 * copying the native LangInfo into the public struct.
 */
namespace MelroBex
{
	public static class LocalizationManager
	{
		public static string GetString(string aCode)
		{
			return SolveriaCommon.LocalizationManager_GetCode(aCode);
		}

		public static string GetString(string aCode, char aTrimChar)
		{
			// Trims from both ends, so "*Save*" with '*' gives "Save".
			return GetString(aCode).Trim(aTrimChar);
		}

		public static LangInfo GetLang()
		{
			SolveriaCommon.LangInfo info = new SolveriaCommon.LangInfo();
			SolveriaCommon.LocalizationManager_GetLang(ref info);
			return new LangInfo { iShortCode = info.iShortCode };
		}
	}
}
