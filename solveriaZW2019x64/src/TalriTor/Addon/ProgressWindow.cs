/*
 * Adapts the base progress-window callbacks to a ProgressForm. Show only stores the caption and
 * phase count, so the form is created at the first NewPhase, and later phases reuse it with a new
 * label format and a value of 0. Hide closes the form and drops it, so the next phase builds a
 * fresh one.
 */
using acad_bimtools;
using TalriTor.Common;
using MelroBex.Localization;

namespace TalriTor.Addon
{
    internal class ProgressWindow : MelroBex.ProgressWindow
    {
        string caption;
        private int phases;
        private int currentPhase;
        public ProgressForm ProgressForm { get; set; }
        
        protected override int Hide()
        {
            if (this.ProgressForm != null)
            {
                this.ProgressForm.CloseForm();
                this.ProgressForm = null;
            }
            return 0;
        }

        public void Close()
        {
            this.Hide();
        }

        protected override int NewPhase(string aPhaseTitle)
        {
            this.currentPhase++;
            string text = aPhaseTitle + " {0}%";
            if (this.ProgressForm != null)
            {
                this.ProgressForm.Format = text;
                this.ProgressForm.SetValue(0, 100);
            }
            else
            {
                this.ProgressForm = new ProgressForm(text, 100, caption);
            }
            return 0;
        }

        protected override bool SetValue(double aValue, double aMinValue, double aMaxValue)
        {
            if (this.ProgressForm == null)
            {
                return true;
            }
            // The value is mapped to a percentage: 50 in the range 0 to 200 gives 25, and results
            // outside the range clamp to 0 or 100. The explicit repaint is skipped.
            int value = (int)(100.0 * (aValue - aMinValue) / (aMaxValue - aMinValue));
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 100)
            {
                value = 100;
            }
            this.ProgressForm.SetValue(value, false);
            return true;
        }

        protected override int Show(string aTitle, int aPhases)
        {
            caption = aTitle;
            this.phases = aPhases;
            this.currentPhase = 0;
            return 0;
        }
    }
}
