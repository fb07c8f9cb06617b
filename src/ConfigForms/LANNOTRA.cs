/*
 * A borderless, centred window filled by one framed label with the program's title, kept out of
 * the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// The splash window frmMain shows while it starts.
	/// </summary>
	public class LANNOTRA : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;

		public LANNOTRA()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			lblTitle = new Label();
			lblTitle.Dock = DockStyle.Fill;
			lblTitle.BorderStyle = BorderStyle.FixedSingle;
			lblTitle.TextAlign = ContentAlignment.MiddleCenter;
			lblTitle.Font = new Font(FontFamily.GenericSansSerif, 24, FontStyle.Bold);
			lblTitle.Text = "Modbus Master Tool";
			Controls.Add(lblTitle);
			ClientSize = new Size(420, 160);
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			Text = "Modbus Master Tool";
		}
	}
}
