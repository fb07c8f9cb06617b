/*
 * A fixed dialog showing the title and the running assembly's version; OK, Enter and Esc all close
 * it with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// The program's name and version.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button btnOK;

		public frmAbout()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			lblTitle = new Label();
			lblVersion = new Label();
			btnOK = new Button();
			lblTitle.SetBounds(8, 12, 244, 24);
			lblTitle.Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
			lblTitle.Text = "Modbus Master Tool";
			lblVersion.SetBounds(8, 42, 244, 18);
			lblVersion.Text = "Version " + App.AppInfo.AssemblyVersion;
			btnOK.Location = new Point(177, 70);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			Controls.AddRange(new Control[] { lblTitle, lblVersion, btnOK });
			AcceptButton = CancelButton = btnOK;
			ClientSize = new Size(260, 103);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "About";
		}
	}
}
