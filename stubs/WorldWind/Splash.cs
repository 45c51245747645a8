// Stands in for the World Wind globe engine's splash screen (Splash): a small window with one line
// of start-up text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WorldWind
{
	public class Splash : Form
	{
		/// <summary>
		/// How long a text, and an error, stays up before IsDone turns true.
		/// </summary>
		static readonly TimeSpan TextTime = TimeSpan.FromSeconds(1);
		static readonly TimeSpan ErrorTime = TimeSpan.FromSeconds(3);

		Label label;
		DateTime shownUntil = DateTime.MinValue;

		public Splash()
		{
			label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(label);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(400, 80);
		}

		/// <summary>
		/// True once the last text has been up for its time. It depends on the clock only, so a
		/// caller may wait for it with Sleep on the UI thread, and after the splash is closed.
		/// </summary>
		public bool IsDone
		{
			get { return DateTime.Now >= shownUntil; }
		}

		public void SetText(string text)
		{
			ShowText(text, SystemColors.ControlText, TextTime);
		}

		public void SetError(string error)
		{
			ShowText(error, Color.Red, ErrorTime);
		}

		/// <summary>
		/// The label is repainted at once, since the UI thread is busy starting up meanwhile.
		/// </summary>
		void ShowText(string text, Color color, TimeSpan time)
		{
			label.ForeColor = color;
			label.Text = text;
			label.Refresh();
			shownUntil = DateTime.Now + time;
		}
	}
}
