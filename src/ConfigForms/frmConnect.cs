/*
 * Keeps the connection settings only in its controls, each property reading or writing one of
 * them. Setters adjust values a control cannot hold: numbers are clamped by Fit, an unknown baud
 * rate is added to the list, and data bits, parity and mode fall back to a fixed choice. The
 * interface box lists "TCP/IP" and then the serial ports found at construction, and it also
 * accepts typed text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// Connection settings: a serial port or "TCP/IP", and the polling times.
	/// </summary>
	public class frmConnect : System.Windows.Forms.Form
	{
		public delegate void TextChangedEventHandler(object sender, EventArgs e);
		// Raised only when the user changes the value while the dialog is shown, not by the setters.
		public event TextChangedEventHandler timeout_TxtChangedEvent;
		public event TextChangedEventHandler delay_TxtChangedEvent;

		private System.Windows.Forms.ComboBox cmbInterface;
		private System.Windows.Forms.ComboBox cmbBaud;
		private System.Windows.Forms.ComboBox cmbDataBit;
		private System.Windows.Forms.ComboBox cmbParity;
		private System.Windows.Forms.NumericUpDown numStopBit;
		private System.Windows.Forms.ComboBox cmbMode;
		private System.Windows.Forms.TextBox txtIP;
		private System.Windows.Forms.NumericUpDown numPort;
		private System.Windows.Forms.NumericUpDown numInterval;
		private System.Windows.Forms.NumericUpDown numTimeout;
		private System.Windows.Forms.NumericUpDown numDelay;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmConnect()
		{
			InitializeComponent();
		}

		public string ConnectInterface { get { return cmbInterface.Text; } set { cmbInterface.Text = value; } }
		public int BaudRate
		{
			get { return (int)cmbBaud.SelectedItem; }
			// An unlisted rate such as 4800 is added to the list first, so that selecting it takes
			// effect.
			set { if(!cmbBaud.Items.Contains(value)) cmbBaud.Items.Add(value); cmbBaud.SelectedItem = value; }
		}
		/// <summary>
		/// Index 0 holds "7" and index 1 holds "8", hence the +7; setting any value other than 7
		/// selects 8 bits.
		/// </summary>
		public int DataBit { get { return cmbDataBit.SelectedIndex + 7; } set { cmbDataBit.SelectedIndex = value == 7 ? 0 : 1; } }
		// 0 None, 1 Odd, any other value Even, as frmMain maps it.
		public int Parity { get { return cmbParity.SelectedIndex; } set { cmbParity.SelectedIndex = value == 0 || value == 1 ? value : 2; } }
		public int StopBit { get { return (int)numStopBit.Value; } set { numStopBit.Value = Fit(numStopBit, value); } }
		/// <summary>
		/// Any value other than "RTU" selects ASCII.
		/// </summary>
		public string Mode { get { return (string)cmbMode.SelectedItem; } set { cmbMode.SelectedIndex = value == "RTU" ? 0 : 1; } }
		public string IP { get { return txtIP.Text; } set { txtIP.Text = value; } }
		public int MTCPPort { get { return (int)numPort.Value; } set { numPort.Value = Fit(numPort, value); } }
		public int ScanInterval { get { return (int)numInterval.Value; } set { numInterval.Value = Fit(numInterval, value); } }
		public int Timeout { get { return (int)numTimeout.Value; } set { numTimeout.Value = Fit(numTimeout, value); } }
		public int DelayBetweenPoll { get { return (int)numDelay.Value; } set { numDelay.Value = Fit(numDelay, value); } }

		/// <summary>
		/// NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so the
		/// setters clamp first: port 70000 becomes 65535, and stop bits 0 become 1.
		/// </summary>
		private static decimal Fit(NumericUpDown n, decimal v)
		{
			return Math.Max(n.Minimum, Math.Min(n.Maximum, v));
		}

		private void InitializeComponent()
		{
			cmbInterface = new ComboBox();
			cmbBaud = new ComboBox();
			cmbDataBit = new ComboBox();
			cmbParity = new ComboBox();
			numStopBit = new NumericUpDown();
			cmbMode = new ComboBox();
			txtIP = new TextBox();
			numPort = new NumericUpDown();
			numInterval = new NumericUpDown();
			numTimeout = new NumericUpDown();
			numDelay = new NumericUpDown();
			btnOK = new Button();
			btnCancel = new Button();
			cmbInterface.Items.Add("TCP/IP");
			cmbInterface.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
			cmbBaud.Items.AddRange(new object[] { 9600, 19200, 38400, 57600, 115200 });
			cmbDataBit.Items.AddRange(new object[] { "7", "8" });
			cmbParity.Items.AddRange(new object[] { "None", "Odd", "Even" });
			cmbMode.Items.AddRange(new object[] { "RTU", "ASCII" });
			cmbBaud.DropDownStyle = cmbDataBit.DropDownStyle = cmbParity.DropDownStyle = cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
			numStopBit.Minimum = 1;
			numStopBit.Maximum = 2;
			numPort.Minimum = 1;
			numPort.Maximum = ushort.MaxValue;
			numInterval.Maximum = numTimeout.Maximum = numDelay.Maximum = int.MaxValue;
			numTimeout.ValueChanged += (s, e) => { if(Visible && timeout_TxtChangedEvent != null) timeout_TxtChangedEvent(this, e); };
			numDelay.ValueChanged += (s, e) => { if(Visible && delay_TxtChangedEvent != null) delay_TxtChangedEvent(this, e); };
			string[] names = { "Interface", "Baud rate", "Data bits", "Parity", "Stop bits", "Mode", "IP address", "TCP port", "Scan interval (ms)", "Timeout (ms)", "Delay between polls (ms)" };
			Control[] rows = { cmbInterface, cmbBaud, cmbDataBit, cmbParity, numStopBit, cmbMode, txtIP, numPort, numInterval, numTimeout, numDelay };
			for(int i = 0; i < rows.Length; i++)
			{
				Controls.Add(new Label { Text = names[i], Location = new Point(8, 11 + i * 27), AutoSize = true });
				rows[i].SetBounds(160, 8 + i * 27, 140, 21);
				Controls.Add(rows[i]);
			}
			btnOK.Location = new Point(144, 310);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Location = new Point(225, 310);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(310, 343);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Connection Setup";
		}
	}
}
