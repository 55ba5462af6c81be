/*
 * Public copy of the language info that holds only the short language code.
 */
namespace MelroBex
{
	public struct LangInfo
	{
		public string iShortCode;
	}
}
