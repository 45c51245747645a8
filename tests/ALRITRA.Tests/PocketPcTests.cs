using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ALRITRA.Tests
{
    /// <summary>
    /// The Pocket PC panel and the Settings panel's "Send To Pocket PC" as Form1 joins them, over
    /// the stand-in device: a folder named by ALRITRA_PPC_DIR, here one in a temp folder.
    /// </summary>
    [Collection("Program")]
    public class PocketPcTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "ppc-" + Guid.NewGuid().ToString("N"));
        readonly string _device;
        readonly string _saveDevice = Environment.GetEnvironmentVariable("ALRITRA_PPC_DIR");
        readonly Form1 _mf = new Form1();
        readonly BrowserProps _settings;
        readonly string _file;

        public PocketPcTests()
        {
            Directory.CreateDirectory(_dir);
            _device = Path.Combine(_dir, "device");
            Environment.SetEnvironmentVariable("ALRITRA_PPC_DIR", _device);
            Program.mf = _mf;
            _mf.window3D = new Window3D(_mf, new ToolStripMenuItem());
            Form1.browserTasks = new BrowserTasks(_mf);
            Form1.pocketPC = new PocketPC();
            _settings = new BrowserProps(_mf.window3D);
            // A database file listed under Files in the Settings panel.
            _file = Path.Combine(_dir, "Europe_1.wa1");
            File.WriteAllText(_file, "db");
            _settings.AddNodeAvDb(_file);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ALRITRA_PPC_DIR", _saveDevice);
            Form1.pocketPC.Dispose();
            Form1.browserTasks.Dispose();
            _settings.Dispose();
            _mf.window3D.Dispose();
            _mf.Dispose();
            Program.mf = null;
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Opens the file node's menu and closes it again; returns its "Send To Pocket PC".
        /// </summary>
        ToolStripItem OpenMenu()
        {
            TreeView tree = (TreeView)_settings.Controls.Find("treeSettings", true)[0];
            TreeNode node = tree.Nodes.Find("AvDb", true)[0].Nodes[0];
            tree.SelectedNode = node;
            node.ContextMenuStrip.Show(tree, System.Drawing.Point.Empty);
            node.ContextMenuStrip.Close();
            return node.ContextMenuStrip.Items[0];
        }

        /// <summary>
        /// "Send To Pocket PC" on the file's node, as the user picks it from the node's menu.
        /// </summary>
        void SendFile()
        {
            OpenMenu().PerformClick();
        }

        string Status { get { return Form1.pocketPC.Controls.Find("labelStatus", true)[0].Text; } }

        ListBox Sent { get { return (ListBox)Form1.pocketPC.Controls.Find("listSent", true)[0]; } }

        [Fact]
        public void SendPutsFileIntoMyDocumentsAndListsIt()
        {
            // the menu opened before the device is connected, and again after
            Assert.False(OpenMenu().Enabled);
            Directory.CreateDirectory(_device);
            Start.Pump(() => Status.StartsWith("Device connected"));
            Assert.True(Form1.browserTasks.buttonPPC.Enabled);

            SendFile();
            Assert.Equal("db", File.ReadAllText(Path.Combine(_device, "My Documents", "Europe_1.wa1")));
            Assert.EndsWith("Europe_1.wa1", (string)Assert.Single(Sent.Items.Cast<object>()));
        }

        [Fact]
        public void WithoutTheFolderThereIsNoDeviceAndNothingIsSent()
        {
            // The device goes away: the panel and the Tasks panel's button follow it.
            Directory.CreateDirectory(_device);
            Start.Pump(() => Status.StartsWith("Device connected"));
            Directory.Delete(_device);
            Start.Pump(() => Status == "No device connected");
            Assert.False(Form1.browserTasks.buttonPPC.Enabled);

            SendFile();
            Assert.False(Directory.Exists(_device));
            Assert.Empty(Sent.Items);
        }
    }
}
