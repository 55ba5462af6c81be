/*
 * Turns numeric commands into calls on the abstract Show, NewPhase, SetValue and Hide that a
 * subclass supplies, reading their arguments from a ProgressWindowInfo.
 */
namespace MelroBex
{
	public abstract class ProgressWindow
	{
		public const int KCommandShow		= 0;
		public const int KCommandNewPhase	= 1;
		public const int KCommandSetValue	= 2;
		public const int KCommandHide		= 3;

		public int HandleCommand(ProgressWindowInfo aWindow, int aCommand)
		{
			switch (aCommand)
			{
				case KCommandShow:
					return Show(aWindow.iTitle, aWindow.iPhases);
				case KCommandNewPhase:
					// The phase title also comes from iTitle.
					return NewPhase(aWindow.iTitle);
				case KCommandSetValue:
					// The bool becomes 1 or 0 to match the int results of the other commands.
					return SetValue(aWindow.iValue, aWindow.iMinValue, aWindow.iMaxValue) ? 1 : 0;
				case KCommandHide:
					return Hide();
			}
			// Any other command, such as 4, returns -1 without calling the subclass.
			return -1;
		}

		protected abstract int Show(string aTitle, int aPhases);
		protected abstract int NewPhase(string aPhaseTitle);
		protected abstract bool SetValue(double aValue, double aMinValue, double aMaxValue);
		protected abstract int Hide();
	}
}
