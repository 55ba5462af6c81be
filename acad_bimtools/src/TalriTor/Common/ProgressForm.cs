/*
 * A small tool window with a progress bar and a label whose text comes from a format string with a
 * {0} slot for the current value. It remembers the last value so that repeated updates do nothing,
 * and it brings itself to the front on the first update. CloseForm fills the bar, pauses for 300
 * ms and closes the window on the UI thread.
 */
using acad_bimtools.Common.Controls;
using System.Windows.Forms;

namespace TalriTor.Common
{
	public class ProgressForm : Form
	{
		private string format;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label1;

		public string Format
		{
			set
			{
				format = value;
			}
		}

		private bool IsCurrentThreadUI()
		{
			bool result;
			if (System.Threading.SynchronizationContext.Current != null)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// -1 means no value has been set yet, so the first SetValue brings the form to the front.
		/// </summary>
		private int m_lastValue = -1;
		private System.ComponentModel.IContainer components = null;

		public ProgressForm(string format, int max, string caption = "TalriTor")
		{
			m_lastValue = -1;
			this.format = format;
			this.InitializeComponent();

            ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            
			Text = caption;
			label1.Text = (format == null) ? caption : string.Format(format, 0);
			progressBar1.Minimum = 0;
			progressBar1.Maximum = max;
			progressBar1.Value = 0;
		}

		public void Increment(int value = 1)
		{
			SetValue(progressBar1.Value + value);
		}

		public void SetValue(int value, bool aRefresh = true)
		{
			if (m_lastValue == value)
				return;

			if (m_lastValue == -1)
				BringToFront();

			m_lastValue = value;

			if (value != -1)
			{
				int oldValue = progressBar1.Value;
				progressBar1.Value = value;
				if (format != null)
				{
					label1.Text = string.Format(format, progressBar1.Value);
				}
				// Repaints immediately only when the bar actually moved and aRefresh is true;
				// ProgressWindow passes false.
				if (oldValue != value && aRefresh)
				{
					progressBar1.Refresh();
					label1.Refresh();
				}
			}
		}

		public void SetValue(int value, int max)
		{
			if (m_lastValue == value && max == progressBar1.Maximum)
				return;

			if (m_lastValue == -1)
				BringToFront();

			m_lastValue = value;

			// Maximum is set before Value so that a value above the old maximum is accepted; this
			// overload does not update the label.
			progressBar1.Maximum = max;
			progressBar1.Value = value;
		}
		public void Finish()
		{
			progressBar1.Value = progressBar1.Maximum;
			progressBar1.Refresh();
			label1.Refresh();
			System.Threading.Thread.Sleep(300);
		}
		public void CloseForm()
		{
			if (Visible)
			{
				this.InvokeOnUiThreadIfRequired(() => { Finish(); Close(); });
			}
		}

		internal void SetMaximum(int max)
		{
			progressBar1.Maximum = max;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Name = "label1";
			// 
			// ProgressForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.TopMost = false;
			this.ResumeLayout(false);
		}
	}
}
