/*
 * Adapts the MelroBex progress callbacks to a ProgressForm. Show only stores the caption. The
 * first NewPhase creates the form, and later phases reuse it and reset it to 0 of 100. Hide or
 * Close closes the form and drops the reference, so the next phase builds a new one.
 */
using TalriTor.Common;

namespace TalriTor.Addon
{
    internal class ProgressWindow : MelroBex.ProgressWindow
    {
        private string caption;
        private int phases;
        private int currentPhase;
        public ProgressForm ProgressForm { get; set; }

        protected override int Hide()
        {
            if (ProgressForm != null)
            {
                ProgressForm.CloseForm();
                ProgressForm = null;
            }

            return 0;
        }

        public void Close()
        {
            Hide();
        }

        protected override int NewPhase(string aPhaseTitle)
        {
            currentPhase++;
            string format = aPhaseTitle + " {0}%";
            if (ProgressForm != null)
            {
                ProgressForm.Format = format;
                ProgressForm.SetValue(0, 100);
            }
            else
            {
                ProgressForm = new ProgressForm(format, 100, caption);
            }
           
            return 0;
        }

        protected override bool SetValue(double aValue, double aMinValue, double aMaxValue)
        {
            if (ProgressForm == null)
            {
                return true;
            }

            // Maps the value onto 0–100 within the given range and clamps it: 25 in 0..50 gives
            // 50, while 75 gives 150 and is cut to 100. Before the first phase no form exists, so
            // the value is ignored.
            int newValue = (int)(100 * (aValue - aMinValue) / (aMaxValue - aMinValue));
            if (newValue < 0)
            {
                newValue = 0;
            }
            else if (newValue > 100)
            {
                newValue = 100;
            }

            ProgressForm.SetValue(newValue, false);

            return true;
        }

        protected override int Show(string aTitle, int aPhases)
        {
            caption = aTitle;
            phases = aPhases;
            currentPhase = 0;
            return 0;
        }
    }
}
