using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// Takes the value to write to a register, as text in the tab's display format.
	/// </summary>
	public class frmRegisterValue : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmRegisterValue()
		{
			InitializeComponent();
		}

		public string RegisterValue { get { return txtValue.Text; } set { txtValue.Text = value; } }
		// When false the value cannot be changed and OK is disabled.
		public bool OutputEnable
		{
			get { return btnOK.Enabled; }
			set { txtValue.ReadOnly = !value; btnOK.Enabled = value; }
		}

		private void InitializeComponent()
		{
			txtValue = new TextBox();
			btnOK = new Button();
			btnCancel = new Button();
			txtValue.SetBounds(8, 10, 156, 21);
			btnOK.Location = new Point(8, 42);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Location = new Point(89, 42);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { txtValue, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(172, 75);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			// frmMain places the dialog at the mouse through Location.
			StartPosition = FormStartPosition.Manual;
			Text = "Write Register";
		}
	}
}
