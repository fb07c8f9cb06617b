/*
 * A fixed dialog where two radio buttons choose on or off for one coil. The caller sets and reads
 * CoilValue and can lock the choice through OutputEnable.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// Chooses the value to write to one coil.
	/// </summary>
	public class frmWriteCoil : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton rdoOn;
		private System.Windows.Forms.RadioButton rdoOff;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmWriteCoil()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The getter reads only rdoOn, so Off means not On.
		/// </summary>
		public bool CoilValue { get { return rdoOn.Checked; } set { rdoOn.Checked = value; rdoOff.Checked = !value; } }
		// When false the value cannot be changed and OK is disabled.
		public bool OutputEnable
		{
			get { return btnOK.Enabled; }
			set { rdoOn.Enabled = rdoOff.Enabled = btnOK.Enabled = value; }
		}

		private void InitializeComponent()
		{
			rdoOn = new RadioButton();
			rdoOff = new RadioButton();
			btnOK = new Button();
			btnCancel = new Button();
			rdoOn.SetBounds(16, 10, 60, 22);
			rdoOn.Text = "On";
			rdoOff.SetBounds(90, 10, 60, 22);
			rdoOff.Text = "Off";
			btnOK.Location = new Point(8, 42);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Location = new Point(89, 42);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { rdoOn, rdoOff, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(172, 75);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			// frmMain places the dialog at the mouse through Location.
			StartPosition = FormStartPosition.Manual;
			Text = "Write Coil";
		}
	}
}
