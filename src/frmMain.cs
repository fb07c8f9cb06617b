/*
 * Main window of a Modbus master tool: each tab shows one polled block of coils or registers,
 * backed by a ShowList that owns that tab's ListView and two text boxes. Tab settings and row
 * descriptions are read from and written to a project file through FileWork.Project, while
 * connection settings and the last file path go to config.xml through AppConfig. Connecting starts
 * a short-lived connect thread plus a background scan loop; both hand their work to the UI thread
 * with Invoke, so the port or socket is opened and every poll runs on the UI thread. The threads
 * coordinate through the shared fields IsConnect, thread_Id_connect, catchErrorMsg and master.
 * frmMain_Load must run before anything else, because it loads the settings and builds the first
 * tabs.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ConfigForms;
using FileWork;
using App;
using DataList;
using Modbus;
using Modbus.Device;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;

namespace ModbusMasterToolCE
{
	/// <summary>
	/// Form that owns the tabs, the connection and the threads that keep polling the device.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		/// 
		private System.Windows.Forms.TabControl tabContainer;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuOpenFile;
		private System.Windows.Forms.MenuItem menuNewFile;
		private System.Windows.Forms.MenuItem menuSaveFile;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuSaveAsFile;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuDefinition;
		private System.Windows.Forms.MenuItem menuNewTab;
		private System.Windows.Forms.MenuItem menuSetValue;
		private System.Windows.Forms.MenuItem menuSetDescription;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuConnect;
		private System.Windows.Forms.MenuItem menuDisconnect;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuRemoveTab;
		private System.Windows.Forms.MenuItem menuAboutTool;
		private System.Windows.Forms.MenuItem menuMBErrorCode;
		private System.Windows.Forms.StatusBar statusBarConnect;
		private frmConnect con;
		private string formTitle = "Modbus Master Tool V" + AppInfo.AssemblyVersion + " 2018/11/28  ";
		private FileWork.Project _project = new FileWork.Project();
		private FileWork.AppConfig appConfig = new FileWork.AppConfig();

		/// <summary>
		/// Parallel to listData and to tabContainer.TabPages: index i in all three is the same tab,
		/// so every add and remove must touch all of them together.
		/// </summary>
		private List<ShowList> listShowList = new List<ShowList>();
		/// <summary>
		/// ListView of each tab, in tab order; the same controls that the matching ShowList holds
		/// as lvData.
		/// </summary>
		private List<ListView> listData = new List<ListView>();

		private string currentFileWork = "";

		/// <summary>
		/// "TCP/IP" selects the TCP path; any other value is used as the serial port name in
		/// SerialConnect.
		/// </summary>
		private string connectInterface = "TCP/IP";
		private int baudRate = 115200;
		private int dataBit = 8;
		/// <summary>
		/// SerialConnect maps 0 to None, 1 to Odd and any other value to Even.
		/// </summary>
		private int parity = 0;  
		/// <summary>
		/// SerialConnect uses two stop bits only for 2; any other value gives one.
		/// </summary>
		private int stopBit = 1;
		/// <summary>
		/// "RTU" creates an RTU serial master; any other value creates an ASCII one.
		/// </summary>
		private string mode = "RTU"  ; 
		/// <summary>
		/// Applied as the serial transport's read and write timeout, and also used in the
		/// scan-interval suggestion in con_TxtChangedEvent.
		/// </summary>
		private int timeout = 200; //msec
		private string IP = "192.168.1.1" ;
		private int mtcpPort = 502;
		/// <summary>
		/// Pause after each tab's Update inside one scan pass.
		/// </summary>
		private int delay = 20; //msec
		SerialPort comPort = new SerialPort();
		private IModbusSerialMaster serialMaster;
		private TcpClient masterTCPClient;
		private ModbusIpMaster ipMaster;
		/// <summary>
		/// One master is shared by every ShowList; the connect methods set it and also copy it into
		/// each list.
		/// </summary>
		private IModbusMaster master;
		/// <summary>
		/// Message of the last failed connect attempt, shown in the status bar by scanForValue.
		/// </summary>
		private string catchErrorMsg = "";
		/// <summary>
		/// Sleep between two scan passes in scanForValueProcSafe.
		/// </summary>
		private int scanInterval = 1000; //msec

		ThreadStart TcpConStart;
		Thread TcpCon;
		ThreadStart SerialConStart;
		Thread SerialCon;
		/// <summary>
		/// Written by the connect methods and by each ShowList.Update result; scanForValue reads it
		/// to choose between polling and reconnecting.
		/// </summary>
		bool IsConnect=false;
		int retry_count=0;
		/// <summary>
		/// 0 while a connect attempt is still running; set to the connect thread's id once the
		/// attempt ends, whether it worked or failed. scanForValue only retries or gives up when
		/// this is non-zero.
		/// </summary>
		int thread_Id_connect=0;

		/// <summary>
		/// Tab count taken when the connect dialog opens, used to scale the suggested scan
		/// interval.
		/// </summary>
		int frmlistCnt =1;
		ThreadStart scanValueThreadStart;
		Thread scanValueThread;
		/// <summary>
		/// Non-zero once the scan loop has started; stopScanThread aborts the thread only in that
		/// case.
		/// </summary>
		int thread_Id_scan=0;
		/// <summary>
		/// Shows the LANNOTRA form, pumps messages once so it paints, builds the controls, then
		/// keeps it up for three seconds before closing it.
		/// </summary>
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			LANNOTRA frm = new LANNOTRA();
			frm.Show();
			Application.DoEvents();			
			
			InitializeComponent();			
			Thread.Sleep(3000);
			if(frm != null)
				frm.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuNewFile = new System.Windows.Forms.MenuItem();
			this.menuOpenFile = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuSaveFile = new System.Windows.Forms.MenuItem();
			this.menuSaveAsFile = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuDefinition = new System.Windows.Forms.MenuItem();
			this.menuNewTab = new System.Windows.Forms.MenuItem();
			this.menuRemoveTab = new System.Windows.Forms.MenuItem();
			this.menuSetValue = new System.Windows.Forms.MenuItem();
			this.menuSetDescription = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuConnect = new System.Windows.Forms.MenuItem();
			this.menuDisconnect = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuAboutTool = new System.Windows.Forms.MenuItem();
			this.menuMBErrorCode = new System.Windows.Forms.MenuItem();
			this.tabContainer = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.statusBarConnect = new System.Windows.Forms.StatusBar();
			this.tabContainer.SuspendLayout();
			this.SuspendLayout();

			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem4);
			this.mainMenu1.MenuItems.Add(this.menuItem17);
			this.mainMenu1.MenuItems.Add(this.menuAbout);

			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuNewFile);
			this.menuItem1.MenuItems.Add(this.menuOpenFile);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.MenuItems.Add(this.menuSaveFile);
			this.menuItem1.MenuItems.Add(this.menuSaveAsFile);
			this.menuItem1.MenuItems.Add(this.menuItem8);
			this.menuItem1.MenuItems.Add(this.menuExit);
			this.menuItem1.Text = "File";

			// 
			// menuNewFile
			// 
			this.menuNewFile.Text = "New";
			this.menuNewFile.Click += new System.EventHandler(this.menuNewFile_Click);
			// 
			// menuOpenFile
			// 
			this.menuOpenFile.Text = "Open";
			this.menuOpenFile.Click += new System.EventHandler(this.menuOpenFile_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// menuSaveFile
			// 
			this.menuSaveFile.Text = "Save";
			this.menuSaveFile.Click += new System.EventHandler(this.menuSaveFile_Click);
			// 
			// menuSaveAsFile
			// 
			this.menuSaveAsFile.Text = "Save As";
			this.menuSaveAsFile.Click += new System.EventHandler(this.menuSaveAsFile_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuItem4
			// 
            this.menuItem4.MenuItems.Add(this.menuDefinition);
			this.menuItem4.MenuItems.Add(this.menuNewTab);
			this.menuItem4.MenuItems.Add(this.menuRemoveTab);
			this.menuItem4.MenuItems.Add(this.menuSetValue);
			this.menuItem4.MenuItems.Add(this.menuSetDescription);
			this.menuItem4.Text = "Setup";
			// 
			// menuDefinition
			// 
			this.menuDefinition.Text = "Definition";
			this.menuDefinition.Click += new System.EventHandler(this.menuDefinition_Click);
			// 
			// menuNewTab
			// 
			this.menuNewTab.Text = "New Tab";
			this.menuNewTab.Click += new System.EventHandler(this.menuNewTab_Click);
			// 
			// menuRemoveTab
			// 
			this.menuRemoveTab.Text = "Remove Tab";
			this.menuRemoveTab.Click += new System.EventHandler(this.menuRemoveTab_Click);
			// 
			// menuSetValue
			// 
			this.menuSetValue.Text = "Set Value";
			this.menuSetValue.Click += new System.EventHandler(this.menuSetValue_Click);
			// 
			// menuSetDescription
			// 
			this.menuSetDescription.Text = "Set Description";
			this.menuSetDescription.Click += new System.EventHandler(this.menuSetDescription_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.MenuItems.Add(this.menuConnect);
			this.menuItem17.MenuItems.Add(this.menuDisconnect);
			this.menuItem17.Text = "Connection";
			// 
			// menuConnect
			// 
			this.menuConnect.Text = "Connect";
			this.menuConnect.Click += new System.EventHandler(this.menuConnect_Click);
			// 
			// menuDisconnect
			// 
			this.menuDisconnect.Text = "Disconnect";
			this.menuDisconnect.Click += new System.EventHandler(this.menuDisconnect_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.MenuItems.Add(this.menuAboutTool);
			this.menuAbout.MenuItems.Add(this.menuMBErrorCode);
			this.menuAbout.Text = "About";
			// 
			// menuAboutTool
			// 
			this.menuAboutTool.Text = "About Modbus Master Tool";
			this.menuAboutTool.Click += new System.EventHandler(this.menuAboutTool_Click);
			// 
			// menuMBErrorCode
			// 
			this.menuMBErrorCode.Text = "Modbus Error Codes";
			this.menuMBErrorCode.Click += new System.EventHandler(this.menuMBErrorCode_Click);
			// 
			// tabContainer
			// 
			this.tabContainer.Controls.Add(this.tabPage1);
			this.tabContainer.Location = new System.Drawing.Point(0, 28);
			this.tabContainer.Name = "tabContainer";
			this.tabContainer.SelectedIndex = 0;
			this.tabContainer.Size = new System.Drawing.Size(615, 412);
			this.tabContainer.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Location = new System.Drawing.Point(4, 25);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(607, 383);
			this.tabPage1.Text = "tabPage1";
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(616, 28);
			// 
			// statusBarConnect
			// 
			this.statusBarConnect.Location = new System.Drawing.Point(0, 440);
			this.statusBarConnect.Name = "statusBarConnect";
			this.statusBarConnect.Size = new System.Drawing.Size(616, 24);
			// 
			// frmMain
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(616, 464);
			this.Controls.Add(this.statusBarConnect);
			this.Controls.Add(this.tabContainer);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "frmMain";
			this.Text = "Modbus Master Tool(CE)";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.tabContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closing the form also ends the scan thread, because that thread is a background thread.
		/// </summary>
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Starts a new project at a chosen path, adding ".mmt" when the name lacks it, so "plant"
		/// becomes "plant.mmt". The fresh Project has no windows, so ReLoadListForms builds the
		/// single default tab. The path is stored as CurrentFileWork so the next launch opens it.
		/// </summary>
		private void menuNewFile_Click(object sender, System.EventArgs e)
		{
			//Create new db file
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			dlg.Filter = "Modbus Master Tool Files (*.mmt)|*.mmt";         
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				currentFileWork = dlg.FileName.EndsWith(".mmt") ? dlg.FileName : dlg.FileName+".mmt";
				_project = new Project();
				_project.ProjectFilePath = currentFileWork;
				ReLoadListForms();
				appConfig.SetSetting("CurrentFileWork", currentFileWork);
				appConfig.Save();
			}                 
		}

		/// <summary>
		/// Empties the tab lists and tab pages together, so that ReLoadListForms can rebuild them
		/// with matching indices.
		/// </summary>
		private void ClearEveryThing()
		{

			//clear list over tab
			if(listShowList != null)
				listShowList.Clear();

			//clear list over tab
			if(listData != null)
				listData.Clear();

			//clear all tabpage
			if(tabContainer.TabPages.Count != 0)
				tabContainer.TabPages.Clear();
			
		}

		/// <summary>
		/// Rebuilds every tab from _project. Stored window "WindowN" becomes tab "MasterN". Each
		/// tab gets a ListView with four columns (hex base-0 address, base-1 address, value,
		/// description) that fills the page, plus two text boxes docked at the top. A project
		/// without windows gets one default tab instead. The title bar ends with the current file
		/// path.
		/// </summary>
		private void ReLoadListForms()
		{

			this.ClearEveryThing();

			int iWindowCount = _project.WindowCount();
			if(iWindowCount > 0)
			{
				for(int i = 0; i<iWindowCount; i++)
				{
								
					ShowList newShowList = new ShowList();
					string strCurrentWindowName = "Window"+i.ToString();
			
					//tab page control
					System.Windows.Forms.TabPage tabPageTemp = new System.Windows.Forms.TabPage();			
					tabPageTemp.Text = "Master"+i.ToString();
					tabContainer.TabPages.Add(tabPageTemp);
			
					//list view
					System.Windows.Forms.ListView lvDataTemp = new System.Windows.Forms.ListView();
					lvDataTemp.Activation = System.Windows.Forms.ItemActivation.TwoClick;
					// Double-activating a row opens the write dialog through SetValue.
					lvDataTemp.ItemActivate += new System.EventHandler(this.lvdata_ItemActivate);
					lvDataTemp.Columns.Add("Base 0 (Hex)", 100, System.Windows.Forms.HorizontalAlignment.Center);
					lvDataTemp.Columns.Add("Base 1", 80, System.Windows.Forms.HorizontalAlignment.Center);
					lvDataTemp.Columns.Add("Value", 100, System.Windows.Forms.HorizontalAlignment.Center);
					lvDataTemp.Columns.Add("Description", 200, System.Windows.Forms.HorizontalAlignment.Left);
					lvDataTemp.FullRowSelect = true;
					lvDataTemp.View = System.Windows.Forms.View.Details;
					tabPageTemp.Controls.Add(lvDataTemp);
					lvDataTemp.Dock = System.Windows.Forms.DockStyle.Fill;

					//Text Edit control
					System.Windows.Forms.TextBox txtErrorMsgTemp = new System.Windows.Forms.TextBox();
					tabPageTemp.Controls.Add(txtErrorMsgTemp);
					txtErrorMsgTemp.Dock = System.Windows.Forms.DockStyle.Top;

					//Text Edit control
					System.Windows.Forms.TextBox txtSettingTemp = new System.Windows.Forms.TextBox();
					tabPageTemp.Controls.Add(txtSettingTemp);
					txtSettingTemp.Dock = System.Windows.Forms.DockStyle.Top;

					//set for newShowList
					newShowList.txtSetting = txtSettingTemp;
					newShowList.txtErrorMsg = txtErrorMsgTemp;
					newShowList.lvData = lvDataTemp;

					
					// Added to both lists before the settings are read, keeping them aligned with
					// the tab just added.
					listShowList.Add(newShowList);
					listData.Add(lvDataTemp);

					newShowList.SlaveID = Convert.ToByte(_project.GetListSetting(strCurrentWindowName, "SlaveID"));
					newShowList.FCCode = Convert.ToInt16(_project.GetListSetting(strCurrentWindowName, "FCCode"));
					newShowList.StartAddress = Convert.ToUInt16(_project.GetListSetting(strCurrentWindowName, "StartAddress"));
					newShowList.DataLength = Convert.ToUInt16(_project.GetListSetting(strCurrentWindowName, "DataLength"));
					newShowList.DisplayFormatType = Convert.ToInt16(_project.GetListSetting(strCurrentWindowName, "DisplayFormat"));
					// ReloadList must run before the loop below, because the loop writes into
					// column 3 of rows that ReloadList creates; it needs at least DataLength rows.
					newShowList.ReloadList();
					for(int j =0;j<newShowList.DataLength;j++)
					{
						newShowList.lvData.Items[j].SubItems[3].Text = _project.GetDescription(strCurrentWindowName, j); 
						// Keeps the ShowList's Description list in step with the description
						// column, one entry per row.
						newShowList.Description.Add(_project.GetDescription(strCurrentWindowName, j) );
					}
				}

			}
			else 
			{
				// No stored windows: one tab with slave 1, function code 4, start address 0, 10
				// rows and display format 1, with empty descriptions added before ReloadList.
				int i = 0;
				ShowList newShowList = new ShowList();
			
				//tab page control
				System.Windows.Forms.TabPage tabPageTemp = new System.Windows.Forms.TabPage();			
				tabPageTemp.Text = "Master"+i.ToString();
				tabContainer.TabPages.Add(tabPageTemp);
			
				//list view
				System.Windows.Forms.ListView lvDataTemp = new System.Windows.Forms.ListView();
				lvDataTemp.Activation = System.Windows.Forms.ItemActivation.TwoClick;
				lvDataTemp.ItemActivate += new System.EventHandler(this.lvdata_ItemActivate);
				lvDataTemp.Columns.Add("Base 0 (Hex)", 100, System.Windows.Forms.HorizontalAlignment.Center);
				lvDataTemp.Columns.Add("Base 1", 80, System.Windows.Forms.HorizontalAlignment.Center);
				lvDataTemp.Columns.Add("Value", 100, System.Windows.Forms.HorizontalAlignment.Center);
				lvDataTemp.Columns.Add("Description", 200, System.Windows.Forms.HorizontalAlignment.Left);
				lvDataTemp.FullRowSelect = true;
				lvDataTemp.View = System.Windows.Forms.View.Details;
				tabPageTemp.Controls.Add(lvDataTemp);
				lvDataTemp.Dock = System.Windows.Forms.DockStyle.Fill;

				//Text Edit control
				System.Windows.Forms.TextBox txtErrorMsgTemp = new System.Windows.Forms.TextBox();
				tabPageTemp.Controls.Add(txtErrorMsgTemp);
				txtErrorMsgTemp.Dock = System.Windows.Forms.DockStyle.Top;

				//Text Edit control
				System.Windows.Forms.TextBox txtSettingTemp = new System.Windows.Forms.TextBox();
				tabPageTemp.Controls.Add(txtSettingTemp);
				txtSettingTemp.Dock = System.Windows.Forms.DockStyle.Top;

				//set for newShowList
				newShowList.txtSetting = txtSettingTemp;
				newShowList.txtErrorMsg = txtErrorMsgTemp;
				newShowList.lvData = lvDataTemp;
					
				listShowList.Add(newShowList);
				listData.Add(lvDataTemp);

				newShowList.SlaveID = 1;
				newShowList.FCCode = 4;
				newShowList.StartAddress = 0;
				newShowList.DataLength = 10;
				newShowList.DisplayFormatType = 1;
				for(int j =0;j<newShowList.DataLength;j++)
				{
					newShowList.Description.Add("");
				}

				newShowList.ReloadList();
			}

			
			this.Text = formTitle+currentFileWork;
		}

		/// <summary>
		/// frmOpenFile returns a path and a slave ID. If that ID differs from Window0's stored
		/// SlaveID, every window's SlaveID is replaced and the file is saved before reloading, so
		/// the tabs pick up the new ID. Example: file stores 1 and the dialog returns 5, so every
		/// window becomes 5.
		/// </summary>
		private void menuOpenFile_Click(object sender, System.EventArgs e)
		{
			frmOpenFile frm = new frmOpenFile();
			frm.StartupPath = App.app.Path;
			frm.ShowDialog();
			if(frm.DialogResult == DialogResult.OK)
			{
				currentFileWork = frm.currentFilePath;
				if(File.Exists(currentFileWork)==true)
				{
					_project = new Project();
					_project.ProjectFilePath = currentFileWork;
					//Id서치에서 savefile 거치지 않고 open할 때 반영되지 않는 문제 발생 이유, Slave ID
					string strCurrentWindowName = "Window0"; 
					if(frm.slave_ID!=Convert.ToByte(_project.GetListSetting(strCurrentWindowName, "SlaveID")))
					{
						int iWindowCount = _project.WindowCount();
						for(int i = 0; i<iWindowCount; i++)
						{
							strCurrentWindowName = "Window"+i.ToString();
							_project.SetListSetting(strCurrentWindowName, "SlaveID",frm.slave_ID.ToString());
						}
						_project.Save();
					}
					this.ReLoadListForms();
					appConfig.SetSetting("CurrentFileWork", currentFileWork);
					appConfig.Save();
				}
				else
					MessageBox.Show("No file was found.","Error");
			}
		}

		/// <summary>
		/// Lets TCPConnect re-enter itself on the UI thread through Invoke.
		/// </summary>
		delegate void TCPConnectDelegate();
		/// <summary>
		/// Runs on TcpCon. Off the UI thread it calls itself again through Invoke, so the blocking
		/// TcpClient connect and the list reloads run on the UI thread while the worker waits. On
		/// success it wraps the client in a ModbusIpMaster and hands it to every ShowList. Success
		/// or failure, it ends by storing TcpCon's id, which tells scanForValue the attempt has
		/// finished.
		/// </summary>
		private void TCPConnect()
		{
			thread_Id_connect = 0; 
            try
            {
				if (this.InvokeRequired)
				{
					TCPConnectDelegate d = new TCPConnectDelegate(TCPConnect);
					this.Invoke(d);
				}
				else
				{
					// The constructor connects at once and throws on failure, so masterTCPClient
					// keeps the empty placeholder from menuConnect_Click or scanForValue.
					masterTCPClient = new TcpClient(IP, mtcpPort);
					ipMaster = ModbusIpMaster.CreateIp(masterTCPClient);
					master = ipMaster;
					IsConnect = true;
					for(int i =0;i<listShowList.Count;i++)
					{
						this.listShowList[i].Master = master;
						this.listShowList[i].ReloadList();
					}
					thread_Id_connect = TcpCon.ManagedThreadId;
                }
            }
			catch (System.Net.Sockets.SocketException e)
			{
				// Stores the message for the status bar; the next scan pass sees IsConnect false
				// and a non-zero id, and starts another attempt.
				IsConnect = false;
				catchErrorMsg = e.Message;
				thread_Id_connect = TcpCon.ManagedThreadId;
			}
			catch (Exception e)
			{
				IsConnect = false;
				catchErrorMsg = e.Message;
				thread_Id_connect = TcpCon.ManagedThreadId;
			}
		}

		delegate void SerialConnectDelegate();
		/// <summary>
		/// Serial form of TCPConnect: it marshals onto the UI thread, configures and opens comPort,
		/// builds an RTU or ASCII master over it and hands it to every ShowList.
		/// </summary>
		private void SerialConnect()
		{
			try
			{
				if (this.InvokeRequired)
				{
					SerialConnectDelegate d = new SerialConnectDelegate(SerialConnect);
					this.Invoke(d);
				}
				else
				{
					thread_Id_connect = 0; 
					// SerialPort refuses a PortName change while open, so the port is closed
					// before it is configured again.
					comPort.Close();
					comPort.PortName = connectInterface;
					comPort.BaudRate = baudRate;
					comPort.DataBits = dataBit;
					if(parity == 0)
						comPort.Parity = System.IO.Ports.Parity.None;
					else if(parity == 1)
						comPort.Parity = System.IO.Ports.Parity.Odd;
					else
						comPort.Parity = System.IO.Ports.Parity.Even;
					if(stopBit == 2)
						comPort.StopBits = System.IO.Ports.StopBits.Two;
					else
						comPort.StopBits = System.IO.Ports.StopBits.One;
					comPort.Open();

					if(mode == "RTU")
						serialMaster = ModbusSerialMaster.CreateRtu(comPort);
					else
						serialMaster = ModbusSerialMaster.CreateAscii(comPort);
					// The serial timeouts bound each poll; the TCP master gets no timeout here.
					serialMaster.Transport.ReadTimeout = timeout;
					serialMaster.Transport.WriteTimeout = timeout;
					master = serialMaster;
					IsConnect = true;
					for(int i =0;i<listShowList.Count;i++)
					{
						this.listShowList[i].Master = master;
						this.listShowList[i].ReloadList();
					}
					thread_Id_connect = SerialCon.ManagedThreadId;
                }
            }
			catch (Exception e)
			{
				IsConnect = false;
				catchErrorMsg = e.Message;
				thread_Id_connect = SerialCon.ManagedThreadId;
			}
		}

		/// <summary>
		/// Acts as a toggle: a running scan thread is only stopped. Otherwise the connect dialog is
		/// filled from the current fields. On OK the values are copied back and saved to config.
		/// Then the connect thread starts, followed by the scan thread.
		/// </summary>
		private void menuConnect_Click(object sender, System.EventArgs e)
		{
            if (scanValueThread == null)
			{
				frmlistCnt = listShowList.Count;
				//Connect setting form
				con = new frmConnect();
				// Changing the timeout or the delay recomputes the suggested scan interval in the
				// dialog.
				con.timeout_TxtChangedEvent += new frmConnect.TextChangedEventHandler(con_TxtChangedEvent);
				con.delay_TxtChangedEvent += new frmConnect.TextChangedEventHandler(con_TxtChangedEvent);
				con.ConnectInterface = connectInterface;
				con.BaudRate = baudRate;
				con.DataBit = dataBit;
				con.Parity = parity;
				con.StopBit = stopBit;
				con.Mode = mode;
				con.IP = IP;
				con.MTCPPort = mtcpPort;
				con.ScanInterval=scanInterval;
				con.Timeout = timeout;
				con.DelayBetweenPoll = delay;
				con.ShowDialog();
				if(con.DialogResult == DialogResult.OK)
				{
					
					//get information
					connectInterface = con.ConnectInterface;
						
					baudRate = con.BaudRate;
						
					dataBit = con.DataBit;
						
					parity = con.Parity;

					stopBit = con.StopBit;

					mode = con.Mode;
							
					timeout = con.Timeout;
					IP = con.IP;
					mtcpPort = con.MTCPPort;
					scanInterval = con.ScanInterval;
					delay = con.DelayBetweenPoll;
						
					appConfig.SetSetting("ConnectInterface",connectInterface);
					appConfig.SetSetting("Baudrate", baudRate.ToString());
					appConfig.SetSetting("DataBit", dataBit.ToString());
					appConfig.SetSetting("Parity", parity.ToString());
					appConfig.SetSetting("StopBit",stopBit.ToString());
					appConfig.SetSetting("Mode", mode);
					appConfig.SetSetting("Timeout",timeout.ToString());
					appConfig.SetSetting("IP",IP);
					appConfig.SetSetting("Port",mtcpPort.ToString());
					appConfig.SetSetting("Interval", scanInterval.ToString());
					appConfig.SetSetting("Delay", delay.ToString());
					appConfig.Save();
						

					//Connect
					statusBarConnect.Text = "Connecting";
					this.retry_count = 0;
					this.IsConnect=false;
					if(connectInterface == "TCP/IP")
					{
						TcpConStart = new ThreadStart(TCPConnect);
						TcpCon = new Thread(TcpConStart);
						// Placeholder client, so scanForValue has something to Close if the first
						// attempt fails before a connected client is assigned.
						masterTCPClient = new TcpClient();
						TcpCon.Start();
					}
					else
					{						
						SerialConStart = new ThreadStart(SerialConnect);
						SerialCon = new Thread(SerialConStart); //thread 개채

						SerialCon.Start(); //Thread를 시작 = 동시에 연결시작됨
					}

					// Gives the connect thread a short head start before the scan loop begins
					// checking its state.
					System.Threading.Thread.Sleep(100);

					scanValueThreadStart = new ThreadStart(scanForValueProcSafe);
					scanValueThread = new Thread(scanValueThreadStart);
					// A background thread, so closing the main window ends the program while scanning.
					scanValueThread.IsBackground = true;
					scanValueThread.Start();

					// Only Disconnect is offered while a connection is active.
					menuConnect.Enabled = false;
					menuDisconnect.Enabled = true;
				}
			}
			else
			{
				stopScanThread();
			}
		}

		/// <summary>
		/// Suggests a scan interval long enough for one poll per tab. Example: timeout 200 ms,
		/// delay 20 ms and 3 tabs give (200 + 20) × 3 = 660 ms.
		/// </summary>
		private void con_TxtChangedEvent(object sender, EventArgs e)
		{
			con.ScanInterval = (con.Timeout+con.DelayBetweenPoll)*this.frmlistCnt;
		}

		delegate void ScanForValueDelegate();
		/// <summary>
		/// Endless loop on the background scan thread; it ends only when stopScanThread aborts it
		/// or the process exits. Each pass marshals one scan onto the UI thread, then sleeps
		/// scanInterval.
		/// </summary>
		private void scanForValueProcSafe()
		{
			thread_Id_scan = 0;
			while(true)
			{
				thread_Id_scan = scanValueThread.ManagedThreadId;
				scanForValue();
				Application.DoEvents();
				System.Threading.Thread.Sleep(scanInterval);
			}
		}

		/// <summary>
		/// One scan pass, run on the UI thread through Invoke. Over TCP: while disconnected it does
		/// nothing until the current attempt has ended, then counts a retry, shows the last error
		/// and starts a new connect thread. While connected it clears the retry count and polls
		/// every tab in order with delay between tabs. Over serial a failed or lost connection is
		/// not retried: scanning stops and the menus reset.
		/// </summary>
		private void scanForValue()
		{
            try
            {
				if (this.InvokeRequired)
				{
					ScanForValueDelegate d = new ScanForValueDelegate(scanForValue);
					this.Invoke(d);
				}
				else
				{
					if (connectInterface == "TCP/IP")
					{					
						if (this.IsConnect == false)
						{ 
							// Zero means a connect attempt is still running; starting another now
							// would create two at once.
							if (this.thread_Id_connect != 0)
							{
								this.retry_count++;
								this.statusBarConnect.Text = this.catchErrorMsg + " [Reconnecting "+ this.retry_count + " ...]";
								// The old client is closed and replaced by an empty one for the
								// same reason as in menuConnect_Click.
								this.masterTCPClient.Close();
								this.masterTCPClient = new TcpClient();
								TcpConStart = new ThreadStart(TCPConnect);
								TcpCon = new Thread(TcpConStart);
								TcpCon.Start();
							}
						}
						else
						{
							this.retry_count = 0;
							// The connect thread has already stored its id by now; aborting and
							// joining makes sure it has ended before polling goes on.
							this.TcpCon.Abort();
							this.TcpCon.Join();
							this.statusBarConnect.Text = "Connection is established. IP= " + IP;
							for (int i = 0; i < listShowList.Count; i++)
							{
								// A failed Update turns IsConnect false, so the next pass goes to
								// the reconnect branch.
								IsConnect = this.listShowList[i].Update();
								Application.DoEvents();
								System.Threading.Thread.Sleep(delay);
							}
							Application.DoEvents();
						}
					}
					else
					{						
						if (this.IsConnect == false)
						{
							// Port not open means the attempt itself failed, so the stored
							// exception message is shown.
							if ((!this.comPort.IsOpen)&&(this.thread_Id_connect != 0))
							{
								this.statusBarConnect.Text = this.catchErrorMsg;
								this.stopScanThread();

								if (master != null)
									master.Dispose();
								if (this.comPort.IsOpen)
									this.comPort.Close();

								menuConnect.Enabled = true;
								menuDisconnect.Enabled = false;
							}
							// Port open but disconnected means polling stopped after the port
							// opened, so a fixed message is shown instead of catchErrorMsg.
							if ((this.comPort.IsOpen)&& (this.thread_Id_connect != 0))
							{
								this.statusBarConnect.Text = "Serial port was closed. Received errors over 40 times. Confirm the connection to the device.";
								this.stopScanThread();

								if (master != null)
									master.Dispose();
								if (this.comPort.IsOpen)
									this.comPort.Close();

								menuConnect.Enabled = true;
								menuDisconnect.Enabled = false;
							}
							
						}
						else
						{
							this.SerialCon.Abort();
							this.SerialCon.Join();
							// The port can close after a successful connect; clearing IsConnect
							// sends the next pass to the failure branch.
							if (this.comPort.IsOpen == false)
							{
								this.IsConnect = false;
							}
							else
							{
								this.statusBarConnect.Text = "Connection is established. Serial Port= " + this.connectInterface;
								for (int i = 0; i < listShowList.Count; i++)
								{
									IsConnect = this.listShowList[i].Update();
									Application.DoEvents();
									System.Threading.Thread.Sleep(delay);
								}
								Application.DoEvents();
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// On the scan thread only Invoke itself fails here: the window is gone or the thread
				// is being stopped. A pass's own errors are caught on the UI thread and shown.
				if (!this.InvokeRequired)
					this.statusBarConnect.Text = e.Message;
			}
		}

		/// <summary>
		/// Aborts and joins the scan thread only if its loop has started, and always clears
		/// scanValueThread in finally, so menuConnect_Click treats the next click as a new connect.
		/// </summary>
		private void stopScanThread()
		{
			try
			{
				if (this.thread_Id_scan != 0)
				{
					scanValueThread.Abort();
					scanValueThread.Join();
				}
			}
			catch (Exception ee)
			{
				Console.WriteLine("Thread stop error = " + ee.Message);
			}
			finally
			{
				scanValueThread = null;
			}
		}

		/// <summary>
		/// Loads each connection setting from config.xml. A setting overrides the field default
		/// only when it is non-empty, and numeric ones go through Convert, which throws on text
		/// that is not a number. It then makes sure the UserDefined folder exists and falls back to
		/// MyFileWork.mmt there when no file was remembered. Finally it builds the tabs.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			appConfig.ProjectFilePath = App.app.Path + "config.xml";
			string strSetting = appConfig.GetSetting("ConnectInterface");
			if(strSetting != "")
				this.connectInterface = strSetting; //comport 
			
			strSetting = appConfig.GetSetting("Baudrate");
			if(strSetting != "")
				this.baudRate =Convert.ToInt32(strSetting);
			
			strSetting = appConfig.GetSetting("DataBit");
			if(strSetting != "")
				this.dataBit =Convert.ToInt16(strSetting);
			
			strSetting = appConfig.GetSetting("Parity");
			if(strSetting != "")
				this.parity =Convert.ToInt16(strSetting);

			strSetting = appConfig.GetSetting("StopBit");
			if(strSetting != "")
				this.stopBit =Convert.ToInt16(strSetting);

			strSetting = appConfig.GetSetting("Mode");
			if(strSetting != "")
				this.mode =strSetting; //RTU 선택		
						
			strSetting = appConfig.GetSetting("Timeout");
			if(strSetting != "")
				this.timeout =Convert.ToInt32(strSetting); //multiple
			
			strSetting = appConfig.GetSetting("IP");
			if(strSetting != "")
				this.IP =strSetting; //TCP							      

			strSetting = appConfig.GetSetting("Port");
			if(strSetting != "")
				this.mtcpPort =Convert.ToInt32(strSetting); //502

			strSetting = appConfig.GetSetting("Interval");
			if(strSetting != "")
				this.scanInterval =Convert.ToInt32(strSetting);

			strSetting = appConfig.GetSetting("Delay");
			if(strSetting != "")
				this.delay =Convert.ToInt32(strSetting);
			
			currentFileWork = appConfig.GetSetting("CurrentFileWork");				

			if(!System.IO.Directory.Exists(App.app.Path+@"Configuration File\UserDefined"))
			{
				System.IO.Directory.CreateDirectory(App.app.Path+@"Configuration File\UserDefined");
			}

			if(currentFileWork == "")
				currentFileWork = App.app.Path+@"Configuration File\UserDefined\MyFileWork.mmt";

			_project.ProjectFilePath = currentFileWork;
			ReLoadListForms();

			menuConnect.Enabled = true;
			menuDisconnect.Enabled = false;
			
		}

		/// <summary>
		/// Stops the scan loop first, so no pass uses the master while it is being disposed. It
		/// then ends the connect thread, disposes the master and closes the socket or port.
		/// </summary>
		private void menuDisconnect_Click(object sender, System.EventArgs e)
		{
			this.statusBarConnect.Text = "Disconnect";
			this.catchErrorMsg = "";
			stopScanThread();
			if (connectInterface == "TCP/IP")
			{
				TcpCon.Abort();
				TcpCon.Join();
				if (master != null)
					master.Dispose();
				if (this.masterTCPClient != null)
					this.masterTCPClient.Close();
			}
			else
			{
				SerialCon.Abort();
				SerialCon.Join();
				if (master != null)
					master.Dispose();
				if (this.comPort.IsOpen)
					this.comPort.Close();
			}
			menuConnect.Enabled = true;
			menuDisconnect.Enabled = false;
		}

		/// <summary>
		/// Edits the selected tab's definition. When the tab is in base-1 mode the dialog is shown
		/// the address plus one, so stored 0 appears as 1. On OK the values are copied back and
		/// ReloadList rebuilds the rows.
		/// </summary>
		private void menuDefinition_Click(object sender, System.EventArgs e)
		{
			if (tabContainer.SelectedIndex < 0)
				return;

			int intTabIndex = tabContainer.SelectedIndex;

			//Definition
			frmDefinition frm = new frmDefinition();
			frm.SlaveID = listShowList[intTabIndex].SlaveID;
			frm.FC = listShowList[intTabIndex].FCCode;
			frm.StartAddress = listShowList[intTabIndex].StartAddress;
			frm.DisplayFormat = listShowList[intTabIndex].DisplayFormatType;
			frm.DataLength = listShowList[intTabIndex].DataLength;
			frm.IsBase1 = listShowList[intTabIndex].IsBase1;
			if(frm.IsBase1)
				frm.StartAddress +=1;
			frm.ShowDialog();
			if(frm.DialogResult == DialogResult.OK)
			{
				listShowList[intTabIndex].SlaveID = frm.SlaveID;
				listShowList[intTabIndex].FCCode = frm.FC;
				listShowList[intTabIndex].StartAddress = frm.StartAddress;
				listShowList[intTabIndex].DisplayFormatType = frm.DisplayFormat;
				listShowList[intTabIndex].DataLength = frm.DataLength;
				listShowList[intTabIndex].IsClearAllDes = frm.IsClearAllDes;
				listShowList[intTabIndex].IsBase1 = frm.IsBase1;
				listShowList[intTabIndex].ReloadList();
			}
		}

		/// <summary>
		/// ClearWindows first, so tabs removed since the last save are not kept. Windows are
		/// written by current tab position, so after removing the middle of three tabs the rest are
		/// saved as Window0 and Window1. Descriptions are taken from the ListView's column 3.
		/// </summary>
		private void menuSaveFile_Click(object sender, System.EventArgs e)
		{
			
			_project.ClearWindows();

			for(int i = 0; i<listShowList.Count; i++)
			{
								
				string strCurrentWindowName = "Window"+i.ToString();
			
				_project.SetListSetting(strCurrentWindowName, "SlaveID",listShowList[i].SlaveID.ToString());
				_project.SetListSetting(strCurrentWindowName, "FCCode",listShowList[i].FCCode.ToString());
				_project.SetListSetting(strCurrentWindowName, "StartAddress",listShowList[i].StartAddress.ToString());
				_project.SetListSetting(strCurrentWindowName, "DataLength",listShowList[i].DataLength.ToString());
				_project.SetListSetting(strCurrentWindowName, "DisplayFormat",listShowList[i].DisplayFormatType.ToString());
				for(int j =0;j<listShowList[i].DataLength ;j++)
					_project.SetDescription(strCurrentWindowName, j, listShowList[i].lvData.Items[j].SubItems[3].Text);
								
			}

			
			_project.Save();
		}

		/// <summary>
		/// Same writing as Save, but into a new Project at the chosen path, which also becomes the
		/// current file.
		/// </summary>
		private void menuSaveAsFile_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			dlg.Filter = "Modbus Master Tool Files (*.mmt)|*.mmt";         
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				
				
				currentFileWork = dlg.FileName;
				_project = new Project();
				_project.ProjectFilePath = currentFileWork;
				_project.ClearWindows();

				for(int i = 0; i<listShowList.Count; i++)
				{
								
					string strCurrentWindowName = "Window"+i.ToString();
			
					_project.SetListSetting(strCurrentWindowName, "SlaveID",listShowList[i].SlaveID.ToString());
					_project.SetListSetting(strCurrentWindowName, "FCCode",listShowList[i].FCCode.ToString());
					_project.SetListSetting(strCurrentWindowName, "StartAddress",listShowList[i].StartAddress.ToString());
					_project.SetListSetting(strCurrentWindowName, "DataLength",listShowList[i].DataLength.ToString());
					_project.SetListSetting(strCurrentWindowName, "DisplayFormat",listShowList[i].DisplayFormatType.ToString());
					for(int j =0;j<listShowList[i].DataLength ;j++)
						_project.SetDescription(strCurrentWindowName, j, listShowList[i].lvData.Items[j].SubItems[3].Text);
								
				}

			
				_project.Save();
			}

		}

		/// <summary>
		/// Removes the same index from listShowList, the tab pages and listData so the three stay
		/// aligned.
		/// </summary>
		private void menuRemoveTab_Click(object sender, System.EventArgs e)
		{
			int index = this.tabContainer.SelectedIndex;
			if(index > -1)
			{
				listShowList.Remove(listShowList[index]);
				tabContainer.TabPages.RemoveAt(index);
				listData.RemoveAt(index);
			}
		}

		/// <summary>
		/// Appends one default tab (slave 1, function code 4, start 0, 10 rows, format 1) and
		/// selects it. Its index i is the tab count before the add, which is also its position in
		/// listShowList. When connected, the new list gets the shared master so the next scan pass
		/// polls it.
		/// </summary>
		private void menuNewTab_Click(object sender, System.EventArgs e)
		{
			int i = tabContainer.TabPages.Count;

			ShowList newShowList = new ShowList();
			
			//tab page control
			System.Windows.Forms.TabPage tabPageTemp = new System.Windows.Forms.TabPage();			
			tabPageTemp.Text = "Master"+i.ToString();
			tabContainer.TabPages.Add(tabPageTemp);
			
			//list view
			System.Windows.Forms.ListView lvDataTemp = new System.Windows.Forms.ListView();
			lvDataTemp.Activation = System.Windows.Forms.ItemActivation.TwoClick;
			lvDataTemp.ItemActivate += new System.EventHandler(this.lvdata_ItemActivate);
			lvDataTemp.Columns.Add("Base 0 (Hex)", 100, System.Windows.Forms.HorizontalAlignment.Center);
			lvDataTemp.Columns.Add("Base 1", 80, System.Windows.Forms.HorizontalAlignment.Center);
			lvDataTemp.Columns.Add("Value", 100, System.Windows.Forms.HorizontalAlignment.Center);
			lvDataTemp.Columns.Add("Description", 200, System.Windows.Forms.HorizontalAlignment.Left);
			lvDataTemp.FullRowSelect = true;
			lvDataTemp.View = System.Windows.Forms.View.Details;
			tabPageTemp.Controls.Add(lvDataTemp);
			lvDataTemp.Dock = System.Windows.Forms.DockStyle.Fill;

			//Text Edit control
			System.Windows.Forms.TextBox txtErrorMsgTemp = new System.Windows.Forms.TextBox();
			tabPageTemp.Controls.Add(txtErrorMsgTemp);
			txtErrorMsgTemp.Dock = System.Windows.Forms.DockStyle.Top;

			//Text Edit control
			System.Windows.Forms.TextBox txtSettingTemp = new System.Windows.Forms.TextBox();
			tabPageTemp.Controls.Add(txtSettingTemp);
			txtSettingTemp.Dock = System.Windows.Forms.DockStyle.Top;

			//set for newShowList
			newShowList.txtSetting = txtSettingTemp;
			newShowList.txtErrorMsg = txtErrorMsgTemp;
			newShowList.lvData = lvDataTemp;
					
			listShowList.Add(newShowList);
			listData.Add(lvDataTemp);

			newShowList.SlaveID = 1;
			newShowList.FCCode = 4;
			newShowList.StartAddress = 0;
			newShowList.DataLength = 10;
			newShowList.DisplayFormatType = 1;
			for(int j =0;j<newShowList.DataLength;j++)
			{
				newShowList.Description.Add("");
			}
			if(this.IsConnect == true)
				listShowList[i].Master = master;
			newShowList.ReloadList();
			tabContainer.SelectedIndex=i;
		}

		private void menuSetValue_Click(object sender, System.EventArgs e)
		{
			this.SetValue();
		}

		/// <summary>
		/// Edits the description of the first selected row. Description is first padded with empty
		/// strings up to the row count. The Insert at intRow followed by RemoveAt(intRow + 1)
		/// replaces entry intRow in place. An empty result from the dialog leaves the old text
		/// unchanged.
		/// </summary>
		private void menuSetDescription_Click(object sender, System.EventArgs e)
		{
			if(tabContainer.SelectedIndex > -1)
			{
				//compare value count
				int intTabIndex = tabContainer.SelectedIndex;
				ListView lvItem = listData[intTabIndex];
			
				if(lvItem.SelectedIndices.Count>0)
				{
					if(listShowList[intTabIndex].Description.Count < lvItem.Items.Count)
					{
						for(int a = listShowList[intTabIndex].Description.Count;a<lvItem.Items.Count;a++)
						{
							listShowList[intTabIndex].Description.Add("");
						}
					}

					int intRow = lvItem.SelectedIndices[0];
					frmDescription frm = new frmDescription();
					frm.Text = frm.Text + " to " + tabContainer.TabPages[intTabIndex].Text + " Ch"+ intRow;
					frm.Description = lvItem.Items[intRow].SubItems[3].Text;
					frm.ShowDialog();
					if(frm.DialogResult == DialogResult.OK)
					{
						if(frm.Description != "")
						{
							lvItem.Items[intRow].SubItems[3].Text = frm.Description;
							listShowList[intTabIndex].Description.Insert(intRow, frm.Description);
							listShowList[intTabIndex].Description.RemoveAt(intRow+1);
						}
					}
				}
			}
		}

		private void menuAboutTool_Click(object sender, System.EventArgs e)
		{
			frmAbout frm = new frmAbout();
			frm.ShowDialog();
		}

		private void menuMBErrorCode_Click(object sender, System.EventArgs e)
		{
			frmMBErrorCode frm = new frmMBErrorCode();
			frm.Show();
		}

		/// <summary>
		/// Double-activating a row does the same as the Set Value menu.
		/// </summary>
		private void lvdata_ItemActivate(object sender, System.EventArgs e)
		{
			SetValue();
		}

		/// <summary>
		/// Writes one value to the first selected row's address, which is StartAddress plus the row
		/// index. Function code 1 writes a single coil and function code 3 writes holding
		/// registers; any other code does nothing. Parse and Modbus errors are shown in a message
		/// box.
		/// </summary>
		private void SetValue()
		{
			if (tabContainer.SelectedIndex > -1)
			{
				int intTabIndex = tabContainer.SelectedIndex;
				ListView lvItem = listData[intTabIndex];
				ShowList shwLst = listShowList[intTabIndex];

				int intRow;
				if (lvItem.SelectedIndices.Count > 0)
				{
					intRow = lvItem.SelectedIndices[0];
					switch (shwLst.FCCode)
					{
						case 1:
							frmWriteCoil frmCoil = new frmWriteCoil();
							// The dialog opens at the mouse pointer, near the row that was
							// clicked.
							frmCoil.Location = new System.Drawing.Point(MousePosition.X, MousePosition.Y);
							frmCoil.OutputEnable = true;
							// Shown as "1" means the coil is on; any other text starts the dialog
							// as off.
							if (lvItem.Items[intRow].SubItems[2].Text == "1")
								frmCoil.CoilValue = true;
							else
								frmCoil.CoilValue = false;
							frmCoil.ShowDialog();
							if (frmCoil.DialogResult == DialogResult.OK)
							{
								try
								{
									shwLst.Master.WriteSingleCoil(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), frmCoil.CoilValue);
								}
								catch (Exception e)
								{
									MessageBox.Show(e.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
								}
							}
							break;
						case 3:
							//check value type
							frmRegisterValue frmValue = new frmRegisterValue();
							frmValue.Location = new System.Drawing.Point(MousePosition.X, MousePosition.Y);
							frmValue.OutputEnable = true;
							frmValue.RegisterValue = lvItem.Items[intRow].SubItems[2].Text;
							frmValue.ShowDialog();
							if (frmValue.DialogResult == DialogResult.OK)
							{
								try
								{
									// The register value is parsed according to the tab's display
									// format, so the written bits match how the value is shown.
									switch (shwLst.DisplayFormatType)
									{
										case 0:
											// Format 0 is hex text: "FF" writes 255.
											ushort iOutput = ushort.Parse(frmValue.RegisterValue, System.Globalization.NumberStyles.HexNumber);
											shwLst.Master.WriteSingleRegister(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), iOutput);
											break;
										case 1:
											// Format 1 is signed 16-bit; the cast keeps the bit
											// pattern, so -1 writes 0xFFFF.
											shwLst.Master.WriteSingleRegister(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), (ushort)Convert.ToInt16(frmValue.RegisterValue));
											break;
										case 2:
											shwLst.Master.WriteSingleRegister(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), Convert.ToUInt16(frmValue.RegisterValue));
											break;
										case 3:
											// Format 3 writes a signed 32-bit value as two
											// registers. BlockCopy takes the first 4 bytes of the
											// long, which on a little-endian machine hold the low
											// 32 bits with the low word first: 65536 becomes
											// {0x0000, 0x0001}.
											long[] lgValue = { Convert.ToInt32(frmValue.RegisterValue) };
											ushort[] shValue = new ushort[2];
											Buffer.BlockCopy(lgValue, 0, shValue, 0, 4);
											shwLst.Master.WriteMultipleRegisters(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), shValue);
											break;
										case 4:
											// Format 4 is the unsigned 32-bit form of the same
											// two-register layout.
											ulong[] ulgValue = { Convert.ToUInt32(frmValue.RegisterValue) };
											shValue = new ushort[2];
											Buffer.BlockCopy(ulgValue, 0, shValue, 0, 4);
											shwLst.Master.WriteMultipleRegisters(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), shValue);
											break;
										case 5:
											// Format 5 writes the float's bytes, low word first:
											// 1.0 becomes {0x0000, 0x3F80}.
											float[] flValue = { Convert.ToSingle(frmValue.RegisterValue) };
											shValue = new ushort[2];
											Buffer.BlockCopy(flValue, 0, shValue, 0, 4);
											shwLst.Master.WriteMultipleRegisters(shwLst.SlaveID, (ushort)(shwLst.StartAddress + intRow), shValue);
											break;
										default:
											break;
									}
								}
								catch (Exception e)
								{
									MessageBox.Show(e.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
								}
							}
							break;
						default:
							break;
					}
				}

			}
		}
	}

}
