/*
 * Modal dialog that shows a proxy address and collects a user name, a password and a remember
 * flag, which callers read through properties once it closes. The constructor builds the controls
 * first, because it then sets the address and the localized texts on them; OK keeps its fixed
 * text. OK and Cancel set the dialog result and are bound to Enter and Escape, and the password
 * box masks its input.
 */
using MelroBex;
using System.Windows.Forms;

namespace TalriTor.Catalogues.Forms
{
	/// <summary>
	/// Asks the user for the credentials of a proxy server.
	/// </summary>
	public class ProxyLoginForm : Form
	{
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox tbUsername;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.CheckBox chbRemember;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public string Username
		{
			get { return tbUsername.Text; }
		}

		public string Password
		{
			get { return tbPassword.Text; }
		}

		public bool Remember
		{
			get { return chbRemember.Checked; }
		}

		public ProxyLoginForm(string address)
		{
			InitializeComponent();

			Text = "SolveRia Tools | Proxy";
			lblAddress.Text = address;
			lblUsername.Text = LocalizationManager.GetString("Username");
			lblPassword.Text = LocalizationManager.GetString("Password");
			chbRemember.Text = LocalizationManager.GetString("Remember");
			btnCancel.Text = LocalizationManager.GetString("BtnCancel");
		}

		private void InitializeComponent()
		{
			this.lblAddress = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.tbUsername = new System.Windows.Forms.TextBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.chbRemember = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAddress
			// 
			this.lblAddress.AutoEllipsis = true;
			this.lblAddress.Location = new System.Drawing.Point(12, 9);
			this.lblAddress.Size = new System.Drawing.Size(300, 20);
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(12, 38);
			this.lblUsername.Size = new System.Drawing.Size(100, 20);
			// 
			// tbUsername
			// 
			this.tbUsername.Location = new System.Drawing.Point(118, 35);
			this.tbUsername.Size = new System.Drawing.Size(194, 20);
			this.tbUsername.TabIndex = 0;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(12, 64);
			this.lblPassword.Size = new System.Drawing.Size(100, 20);
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(118, 61);
			this.tbPassword.Size = new System.Drawing.Size(194, 20);
			this.tbPassword.TabIndex = 1;
			this.tbPassword.UseSystemPasswordChar = true;
			// 
			// chbRemember
			// 
			this.chbRemember.Location = new System.Drawing.Point(118, 87);
			this.chbRemember.Size = new System.Drawing.Size(194, 20);
			this.chbRemember.TabIndex = 2;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(156, 116);
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 116);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			// 
			// ProxyLoginForm
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 151);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.lblUsername);
			this.Controls.Add(this.tbUsername);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.chbRemember);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxyLoginForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
