/*
 * Builds a two-column list from a flat array read in code and meaning pairs, so the array must
 * keep an even length; Enter and Esc both press Close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// The Modbus exception codes and their meanings; frmMain shows it modeless.
	/// </summary>
	public class frmMBErrorCode : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvCodes;
		private System.Windows.Forms.Button btnClose;

		public frmMBErrorCode()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			lvCodes = new ListView();
			btnClose = new Button();
			lvCodes.SetBounds(8, 8, 344, 208);
			lvCodes.View = View.Details;
			lvCodes.FullRowSelect = true;
			lvCodes.Columns.Add("Code", 50);
			lvCodes.Columns.Add("Meaning", 270);
			string[] codes = { "01", "Illegal Function", "02", "Illegal Data Address", "03", "Illegal Data Value",
				"04", "Slave Device Failure", "05", "Acknowledge", "06", "Slave Device Busy", "08", "Memory Parity Error",
				"0A", "Gateway Path Unavailable", "0B", "Gateway Target Device Failed to Respond" };
			for(int i = 0; i < codes.Length; i += 2)
				lvCodes.Items.Add(new ListViewItem(new string[] { codes[i], codes[i + 1] }));
			btnClose.Location = new Point(277, 224);
			btnClose.Text = "Close";
			// A modeless form does not close on DialogResult, so the button closes it.
			btnClose.Click += (s, e) => Close();
			Controls.AddRange(new Control[] { lvCodes, btnClose });
			AcceptButton = CancelButton = btnClose;
			ClientSize = new Size(360, 257);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Modbus Error Codes";
		}
	}
}
