/*
 * A single-line text dialog whose Description reads and writes the box directly; OK or Enter give
 * DialogResult.OK, and Cancel or Esc give DialogResult.Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// Edits the description of one row.
	/// </summary>
	public class frmDescription : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDescription()
		{
			InitializeComponent();
		}

		public string Description { get { return txtDescription.Text; } set { txtDescription.Text = value; } }

		private void InitializeComponent()
		{
			txtDescription = new TextBox();
			btnOK = new Button();
			btnCancel = new Button();
			txtDescription.SetBounds(8, 8, 324, 21);
			btnOK.Location = new Point(176, 40);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Location = new Point(257, 40);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { txtDescription, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(340, 73);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Set Description";
		}
	}
}
