/*
 * A modal dialog that collects a project file path and a slave ID. Browsing to or typing the path
 * of an existing file loads it and presets the ID from its Window0 setting. OK copies both into
 * the public fields, which the caller reads after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigForms
{
	/// <summary>
	/// Picks a project file (.mmt) and the slave ID to use for all its windows.
	/// </summary>
	public class frmOpenFile : System.Windows.Forms.Form
	{
		public string currentFilePath = "";
		public byte slave_ID;

		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.NumericUpDown numSlaveID;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmOpenFile()
		{
			InitializeComponent();
		}

		public string StartupPath { get; set; }

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Modbus Master Tool Files (*.mmt)|*.mmt";
			dlg.InitialDirectory = StartupPath;
			if(dlg.ShowDialog(this) == DialogResult.OK)
				txtPath.Text = dlg.FileName;
		}

		// Whenever the path (browsed or typed) names an existing project file, the ID box takes
		// that file's Window0 SlaveID; the user may change it afterwards.
		private void txtPath_TextChanged(object sender, EventArgs e)
		{
			if(!System.IO.File.Exists(txtPath.Text))
				return;
			try
			{
				FileWork.Project project = new FileWork.Project();
				project.ProjectFilePath = txtPath.Text;
				// A missing SlaveID comes back as null, which Convert.ToByte turns into 0. A
				// non-numeric value or one above 255 throws and is caught below.
				numSlaveID.Value = Convert.ToByte(project.GetListSetting("Window0", "SlaveID"));
			}
			catch(Exception)
			{
				// Not a readable project file: leave the ID as it is.
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			currentFilePath = txtPath.Text;
			// This cast cannot overflow, because the box's range stops at byte.MaxValue.
			slave_ID = (byte)numSlaveID.Value;
		}

		private void InitializeComponent()
		{
			txtPath = new TextBox();
			btnBrowse = new Button();
			numSlaveID = new NumericUpDown();
			btnOK = new Button();
			btnCancel = new Button();
			txtPath.SetBounds(70, 8, 250, 21);
			txtPath.TextChanged += new EventHandler(txtPath_TextChanged);
			btnBrowse.SetBounds(326, 7, 80, 23);
			btnBrowse.Text = "Browse...";
			btnBrowse.Click += new EventHandler(btnBrowse_Click);
			numSlaveID.SetBounds(70, 38, 80, 21);
			numSlaveID.Maximum = byte.MaxValue;
			btnOK.Location = new Point(250, 70);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Location = new Point(331, 70);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.Add(new Label { Text = "File", Location = new Point(8, 11), AutoSize = true });
			Controls.Add(new Label { Text = "Slave ID", Location = new Point(8, 41), AutoSize = true });
			Controls.AddRange(new Control[] { txtPath, btnBrowse, numSlaveID, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(414, 103);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Open File";
		}
	}
}
