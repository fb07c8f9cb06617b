/*
 * Holds one tab's poll definition only in its controls, and the properties translate between
 * control state and values. List positions 0..3 stand for function codes 1..4, and the display
 * format is a list index. The start address is adjusted for base 1 once the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// What one tab polls: slave, function code, address range and display format.
	/// </summary>
	public class frmDefinition : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NumericUpDown numSlaveID;
		private System.Windows.Forms.ComboBox cmbFC;
		private System.Windows.Forms.NumericUpDown numStart;
		private System.Windows.Forms.NumericUpDown numLength;
		private System.Windows.Forms.ComboBox cmbFormat;
		private System.Windows.Forms.CheckBox chkBase1;
		private System.Windows.Forms.CheckBox chkClearAllDes;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmDefinition()
		{
			InitializeComponent();
		}

		public byte SlaveID { get { return (byte)numSlaveID.Value; } set { numSlaveID.Value = value; } }
		/// <summary>
		/// A value outside 1..4 gives an index outside the list, which ComboBox rejects with
		/// ArgumentOutOfRangeException.
		/// </summary>
		public short FC { get { return (short)(cmbFC.SelectedIndex + 1); } set { cmbFC.SelectedIndex = value - 1; } }
		// frmMain passes the address one higher when IsBase1 is set and reads it back after OK as
		// base 0, so after OK a base-1 entry is returned one lower (1 gives 0; 0 wraps to 65535).
		public ushort StartAddress
		{
			get { return (ushort)(int)(numStart.Value - (DialogResult == DialogResult.OK && chkBase1.Checked ? 1 : 0)); }
			set { numStart.Value = value; }
		}
		/// <summary>
		/// Values under 1 are raised to 1; the box stops at 125, and its setter throws above that.
		/// </summary>
		public ushort DataLength { get { return (ushort)numLength.Value; } set { numLength.Value = Math.Max(value, numLength.Minimum); } }
		/// <summary>
		/// The indices follow the list order, which ShowList.FormatValue reads as 0 for Hex up to 5
		/// for Float.
		/// </summary>
		public short DisplayFormat { get { return (short)cmbFormat.SelectedIndex; } set { cmbFormat.SelectedIndex = value; } }
		public bool IsBase1 { get { return chkBase1.Checked; } set { chkBase1.Checked = value; } }
		public bool IsClearAllDes { get { return chkClearAllDes.Checked; } set { chkClearAllDes.Checked = value; } }

		private void InitializeComponent()
		{
			numSlaveID = new NumericUpDown();
			cmbFC = new ComboBox();
			numStart = new NumericUpDown();
			numLength = new NumericUpDown();
			cmbFormat = new ComboBox();
			chkBase1 = new CheckBox();
			chkClearAllDes = new CheckBox();
			btnOK = new Button();
			btnCancel = new Button();
			numSlaveID.Maximum = byte.MaxValue;
			cmbFC.Items.AddRange(new object[] { "01 Coil Status", "02 Input Status", "03 Holding Register", "04 Input Register" });
			numStart.Maximum = 65536;
			numLength.Minimum = 1;
			numLength.Maximum = 125;
			cmbFormat.Items.AddRange(new object[] { "Hex", "Signed", "Unsigned", "Signed 32-bit", "Unsigned 32-bit", "Float" });
			cmbFC.DropDownStyle = cmbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			string[] names = { "Slave ID", "Function", "Start address", "Length", "Display format" };
			Control[] rows = { numSlaveID, cmbFC, numStart, numLength, cmbFormat };
			for(int i = 0; i < rows.Length; i++)
			{
				Controls.Add(new Label { Text = names[i], Location = new Point(8, 11 + i * 27), AutoSize = true });
				rows[i].SetBounds(110, 8 + i * 27, 150, 21);
				Controls.Add(rows[i]);
			}
			chkBase1.SetBounds(8, 143, 250, 22);
			chkBase1.Text = "Base 1 address";
			chkClearAllDes.SetBounds(8, 168, 250, 22);
			chkClearAllDes.Text = "Clear all descriptions";
			btnOK.Location = new Point(104, 200);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Location = new Point(185, 200);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { chkBase1, chkClearAllDes, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(270, 233);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Read Definition";
		}
	}
}
