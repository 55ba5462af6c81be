/*
 * Checks the MelroBex addon types: AddonCommand values convert to a module id and a display name
 * and are found by name, and ProgressWindow.HandleCommand passes each command code to an
 * overridable method, observed through a recording subclass.
 */
using System;
using System.Collections.Generic;
using MelroBex;
using Xunit;

namespace Tests
{
	public class MelroBexTests
	{
		/// <summary>
		/// Overrides each progress step to record its arguments in Calls instead of showing a form.
		/// </summary>
		private class RecordingProgressWindow : ProgressWindow
		{
			public readonly List<string> Calls = new List<string>();

			protected override int Show(string aTitle, int aPhases)
			{
				Calls.Add("Show " + aTitle + " " + aPhases);
				return 0;
			}
			protected override int NewPhase(string aPhaseTitle)
			{
				Calls.Add("NewPhase " + aPhaseTitle);
				return 0;
			}
			protected override bool SetValue(double aValue, double aMinValue, double aMaxValue)
			{
				Calls.Add("SetValue " + aValue + " " + aMinValue + " " + aMaxValue);
				// Returns true while the value is below the maximum, so HandleCommand answers 1
				// for 30 of 60 and 0 for 60 of 60.
				return aValue < aMaxValue;
			}
			protected override int Hide()
			{
				Calls.Add("Hide");
				return 0;
			}
		}

		[Fact]
		public void AddonCommandCarriesItsModuleIdAndName()
		{
			Assert.Equal(8129215, (int)Addon.AddonCommand.Cadastre);
			Assert.Equal("CAD Details", (string)Addon.AddonCommand.CADDetails);
			Assert.Same(Addon.AddonCommand.Sandwiches, AdvancedEnum.FromName(typeof(Addon.AddonCommand).FullName, "Sandwiches"));
			// An unknown name raises a plain Exception.
			Assert.Throws<Exception>(() => AdvancedEnum.FromName(typeof(Addon.AddonCommand).FullName, "Unknown"));
		}

		[Fact]
		public void ProgressWindowDispatchesTheCoreCommands()
		{
			RecordingProgressWindow window = new RecordingProgressWindow();
			ProgressWindowInfo info = new ProgressWindowInfo { iTitle = "Download", iPhases = 2, iValue = 30, iMinValue = 0, iMaxValue = 60 };

			Assert.Equal(0, window.HandleCommand(info, ProgressWindow.KCommandShow));
			info.iTitle = "Extract";
			Assert.Equal(0, window.HandleCommand(info, ProgressWindow.KCommandNewPhase));
			Assert.Equal(1, window.HandleCommand(info, ProgressWindow.KCommandSetValue));
			info.iValue = 60;
			Assert.Equal(0, window.HandleCommand(info, ProgressWindow.KCommandSetValue));
			Assert.Equal(0, window.HandleCommand(info, ProgressWindow.KCommandHide));
			// Code 99 is unknown: it returns -1 and records no call, as the expected list below
			// shows.
			Assert.Equal(-1, window.HandleCommand(info, 99));

			Assert.Equal(new[] { "Show Download 2", "NewPhase Extract", "SetValue 30 0 60", "SetValue 60 0 60", "Hide" }, window.Calls);
		}
	}
}
