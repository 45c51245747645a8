using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ALRITRA
{
	/// <summary>
	/// License dialog. Shows how many days of the 30-day evaluation are used and takes the
	/// password; it closes with OK only when the typed number matches GenerateValidPassword.
	/// </summary>
	public class Password : System.Windows.Forms.Form
	{
		/// <summary>
		/// Days of the evaluation used, set by the caller before ShowDialog.
		/// </summary>
		public int EvaluationDaysElepased;
		/// <summary>
		/// The password as typed, unsigned decimal text.
		/// </summary>
		public String password;

		private System.Windows.Forms.Label labelDays;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textPassword;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public Password()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The password valid on this machine, derived from the machine's name.
		/// </summary>
		public uint GenerateValidPassword()
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
			return BitConverter.ToUInt32(hash, 0);
		}

		private void Password_Load(object sender, EventArgs e)
		{
			labelDays.Text = String.Format("{0} of 30 evaluation days used.", EvaluationDaysElepased);
		}

		/// <summary>
		/// Closes with OK for the valid password and with Cancel for anything else.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			uint typed;
			password = textPassword.Text;
			if (UInt32.TryParse(password, out typed) && typed == GenerateValidPassword())
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.labelDays = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textPassword = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDays
			// 
			this.labelDays.AutoSize = true;
			this.labelDays.Location = new System.Drawing.Point(12, 15);
			this.labelDays.Name = "labelDays";
			this.labelDays.TabIndex = 0;
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.Location = new System.Drawing.Point(12, 43);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.TabIndex = 1;
			this.labelPassword.Text = "Password:";
			// 
			// textPassword
			// 
			this.textPassword.Location = new System.Drawing.Point(80, 40);
			this.textPassword.Name = "textPassword";
			this.textPassword.Size = new System.Drawing.Size(172, 20);
			this.textPassword.TabIndex = 2;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(96, 75);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(177, 75);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// Password
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(264, 110);
			this.Controls.Add(this.labelDays);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textPassword);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Password";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "License";
			this.Load += new System.EventHandler(this.Password_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
