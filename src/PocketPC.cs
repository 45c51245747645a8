using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace ALRITRA
{
	/// <summary>
	/// Docked panel for the handheld: shows whether a device is connected and lists the files
	/// sent to it. A timer watches the connection and tells the main form when it changes.
	/// </summary>
	public class PocketPC : DockContent
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.ListBox listSent;
		private System.Windows.Forms.Timer timerConnection;

		private Handheld.Device device = new Handheld.Device();
		private bool connected = false;

		public PocketPC()
		{
			InitializeComponent();
			timerConnection.Start();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.labelStatus = new System.Windows.Forms.Label();
			this.listSent = new System.Windows.Forms.ListBox();
			this.timerConnection = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			//
			// labelStatus
			//
			this.labelStatus.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(292, 40);
			this.labelStatus.Text = "No device connected";
			//
			// listSent
			//
			this.listSent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listSent.Name = "listSent";
			this.listSent.TabIndex = 0;
			//
			// timerConnection
			//
			this.timerConnection.Interval = 1000;
			this.timerConnection.Tick += new System.EventHandler(this.timerConnection_Tick);
			//
			// PocketPC
			//
			this.ClientSize = new System.Drawing.Size(292, 400);
			this.Controls.Add(this.listSent);
			this.Controls.Add(this.labelStatus);
			this.HideOnClose = true;
			this.Name = "PocketPC";
			this.TabText = "Pocket PC";
			this.Text = "Pocket PC";
			this.ResumeLayout(false);
		}

		public bool Connected
		{
			get { return device.Connected; }
		}

		public string GetMyDocuments()
		{
			return device.GetMyDocuments();
		}

		/// <summary>
		/// Copies a local file to the given device path and lists it as sent.
		/// </summary>
		public void FileToPPC(string localFile, string devicePath, bool overwrite)
		{
			device.CopyFileToDevice(localFile, devicePath, overwrite);
			listSent.Items.Add(devicePath);
		}

		private void timerConnection_Tick(object sender, EventArgs e)
		{
			if (device.Connected == connected)
			{
				return;
			}
			connected = !connected;
			if (connected)
			{
				labelStatus.Text = "Device connected: " + Handheld.Device.Root;
				Program.mf.OnDeviceConnected();
			}
			else
			{
				labelStatus.Text = "No device connected";
				Program.mf.OnDeviceDiscnnected();
			}
		}
	}
}
