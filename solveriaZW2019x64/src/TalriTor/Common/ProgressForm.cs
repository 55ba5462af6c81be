/*
 * Shows a progress bar with a label built from a composite format whose {0} receives the bar
 * value, so Loading {0}% at 40 reads Loading 40%. The first update brings the form to the front,
 * and repeating the last value returns early. CloseForm fills the bar before closing.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using acad_bimtools.Common.Controls;

namespace TalriTor.Common
{
    public partial class ProgressForm : Form
    {
        private string format;
        public string Format
        {
            set
            {
                this.format = value;
            }
        }

        private bool IsCurrentThreadUI()
        {
            if (SynchronizationContext.Current != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// -1 means no value has been applied yet, and SetValue with -1 records that without
        /// touching the bar.
        /// </summary>
        int m_lastValue = -1;

        public ProgressForm(string format, int max, string caption = App.pluginName)
        {
            this.format = format;
            InitializeComponent();
            this.ForeColor = Color.FromArgb(51, 51, 51);
            this.Text = caption; // "TalriTor";
            // Without a format, the label shows the caption and is never updated.
            this.label1.Text = (format == null ? caption : String.Format(format, 0));
            m_lastValue = -1;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = max;
            this.progressBar1.Value = 0;
        }

        public void Increment(int value = 1)
        {
            SetValue(this.progressBar1.Value + value);
        }
        public void SetValue(int value, bool aRefresh = true)
        {
            if (m_lastValue == value)
            {
                return;
            }
            if (m_lastValue == -1)
            {
                this.BringToFront();
            }
            m_lastValue = value;
            if (value != -1)
            {
                int old = this.progressBar1.Value;
                this.progressBar1.Value = value;

                if (format != null)
                {
                    this.label1.Text = String.Format(format, this.progressBar1.Value);
                }
                if ((old != value) && aRefresh)
                {
                    this.progressBar1.Refresh();
                    this.label1.Refresh();
                }
            }
        }
        public void SetValue(int value, int max)
        {
            if (m_lastValue == value && max == progressBar1.Maximum)
            {
                return;
            }
            if (m_lastValue == -1)
            {
                this.BringToFront();
            }
            m_lastValue = value;
            // Maximum is set before Value so that a value above the old maximum is accepted. This
            // overload leaves the label unchanged.
            this.progressBar1.Maximum = max;
            this.progressBar1.Value = value;
        }

        public void Finish()
        {
            this.progressBar1.Value = this.progressBar1.Maximum;
            this.progressBar1.Refresh();
            this.label1.Refresh();
            // Blocks the calling thread for 300 ms so the full bar stays visible before closing.
            System.Threading.Thread.Sleep(300);
        }

        public void CloseForm()
        {
            if (this.Visible)
            {
                // Finish and Close are passed together as one action, and a form that is not
                // visible is left as is.
                this.InvokeOnUiThreadIfRequired(() =>
                {

                    Finish();
                    this.Close();
                });
            }
        }

        internal void SetMaximum(int max)
        {
            this.progressBar1.Maximum = max;
        }


    }
}
