/*
 * Tests that connect the main window to a local slave process over TCP or a serial pty pair, then
 * check polling, writes, saved settings, disconnects and error handling. Each test answers a
 * dialog with Ui.Answer before clicking the menu handler that opens it. Each test then waits until
 * the polled values appear in the first tab's list. The slave is stopped inside its using block,
 * so its process is gone before the next test starts.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ConfigForms;
using DataList;
using FileWork;
using Xunit;

namespace ModbusMasterToolCE.Tests
{
	public class ConnectionTests
	{
		private static void Connect(frmMain form, string connectInterface, string mode, int port, int timeout, int stopBit = 1)
		{
			// Ui.Answer must be armed before the click, since the click opens frmConnect modally;
			// the timer then fills and closes it.
			Ui.Answer<frmConnect>(c =>
			{
				c.ConnectInterface = connectInterface;
				c.Mode = mode;
				c.IP = "127.0.0.1";
				c.MTCPPort = port;
				c.Timeout = timeout;
				c.StopBit = stopBit;
			});
			Ui.Click(form, "menuConnect_Click");
		}

		private static ShowList Tab(frmMain form)
		{
			// The test only uses the first tab.
			return Ui.Get<List<ShowList>>(form, "listShowList")[0];
		}

		private static void Define(frmMain form, short fc, short format)
		{
			Ui.Answer<frmDefinition>(f => { f.FC = fc; f.DisplayFormat = format; });
			Ui.Click(form, "menuDefinition_Click");
		}

		private static void WaitForValue(frmMain form, int row, string text)
		{
			// SubItems[2] is the value column; SubItems[3] holds the description (see
			// WindowTests).
			Ui.Wait(() => Tab(form).lvData.Items[row].SubItems[2].Text == text);
		}

		[Fact]
		public void TcpConnectPollsAndSavesTheSettingsThenDisconnects()
		{
			using(Slave slave = new Slave())
			{
				frmMain form = Ui.Start();
				Connect(form, "TCP/IP", "RTU", slave.Port, 300);
				// With a 300 ms timeout the test expects a 320 ms scan interval.
				Assert.Equal(320, Ui.Get<int>(form, "scanInterval"));
				Assert.True(Ui.Get<Thread>(form, "scanValueThread").IsBackground);
				WaitForValue(form, 9, "109");
				Assert.Equal("Connection is established. IP= 127.0.0.1", Ui.Get<StatusBar>(form, "statusBarConnect").Text);
				AppConfig config = new AppConfig();
				config.ProjectFilePath = Ui.Folder + "config.xml";
				// The port must already be written to config.xml while the connection is still
				// open.
				Assert.Equal(slave.Port.ToString(), config.GetSetting("Port"));

				// Switches the tab to function code 2 with display format 0, so rows 3 and 4 show
				// single-bit values.
				Define(form, 2, 0);
				WaitForValue(form, 3, "1");
				Assert.Equal("0", Tab(form).lvData.Items[4].SubItems[2].Text);

				Ui.Click(form, "menuDisconnect_Click");
				Assert.Equal("Disconnect", Ui.Get<StatusBar>(form, "statusBarConnect").Text);
				Assert.True(Ui.Get<MenuItem>(form, "menuConnect").Enabled);
				form.Close();

				// Passing false keeps config.xml, so the new window must read the port back from
				// it.
				form = Ui.Start(false);
				Assert.Equal(slave.Port, Ui.Get<int>(form, "mtcpPort"));
				form.Close();
			}
		}

		[Fact]
		public void SetValueWritesWhatTheNextPollShowsInEveryFormat()
		{
			using(Slave slave = new Slave())
			{
				frmMain form = Ui.Start();
				Connect(form, "TCP/IP", "RTU", slave.Port, 300);
				WaitForValue(form, 0, "100");

				Define(form, 1, 1);
				WaitForValue(form, 1, "0");
				Tab(form).lvData.Items[1].Selected = true;
				Ui.Answer<frmWriteCoil>(f => f.CoilValue = true);
				Ui.Click(form, "menuSetValue_Click");
				WaitForValue(form, 1, "1");

				// Each index is also the display format used for that value, so every format gets
				// its own write-then-poll round trip.
				string[] values = { "ABCD", "-2", "65000", "-70000", "4000000000", "1.5" };
				for(short format = 0; format < values.Length; format++)
				{
					Define(form, 3, format);
					Tab(form).lvData.Items[2].Selected = true;
					Ui.Answer<frmRegisterValue>(f => f.RegisterValue = values[format]);
					Ui.Click(form, "menuSetValue_Click");
					WaitForValue(form, 2, values[format]);
				}

				// Row 2 is still selected from the last loop pass; "x" cannot be parsed, so a
				// message box must appear.
				Ui.Answer<frmRegisterValue>(f => f.RegisterValue = "x");
				Ui.AnswerMessageBox();
				Ui.Click(form, "menuSetValue_Click");
				Assert.NotNull(Ui.MessageText);
				Ui.Click(form, "menuDisconnect_Click");
				form.Close();
			}
		}

		[Fact]
		public void TcpShowsALostDeviceAndReconnectsAfter40Errors()
		{
			using(Slave slave = new Slave())
			{
				frmMain form = Ui.Start();
				// Only the IP, port and a 10 ms scan interval are set; the other fields keep the
				// dialog's defaults.
				Ui.Answer<frmConnect>(c => { c.IP = "127.0.0.1"; c.MTCPPort = slave.Port; c.ScanInterval = 10; });
				Ui.Click(form, "menuConnect_Click");
				WaitForValue(form, 0, "100");
				slave.Stop();
				// After the slave is killed, poll failures must show text in the tab's error box.
				Ui.Wait(() => Tab(form).txtErrorMsg.Text != "");
				Ui.Wait(() => Ui.Get<StatusBar>(form, "statusBarConnect").Text.Contains("[Reconnecting"));
				Ui.Click(form, "menuDisconnect_Click");
				form.Close();
			}
		}

		[Fact]
		public void SerialPollsInRtuAndStopsAfter40ErrorsInAscii()
		{
			frmMain form = Ui.Start();
			using(Slave slave = new Slave("rtu"))
			{
				// /tmp/ttyMB1 is the program's end of the pty pair that Slave("rtu") creates; stop
				// bit 2 must reach the SerialPort as StopBits.Two.
				Connect(form, "/tmp/ttyMB1", "RTU", 502, 200, 2);
				WaitForValue(form, 9, "109");
				Assert.Equal(StopBits.Two, Ui.Get<SerialPort>(form, "comPort").StopBits);
				Ui.Click(form, "menuDisconnect_Click");
			}
			using(Slave slave = new Slave("ascii"))
			{
				Connect(form, "/tmp/ttyMB1", "ASCII", 502, 50);
				WaitForValue(form, 9, "109");
				slave.Stop();
				// A 50 ms timeout makes errors come quickly; the wait still allows 20 s for more
				// than 40 of them.
				Ui.Wait(() => Ui.Get<StatusBar>(form, "statusBarConnect").Text.Contains("Received errors over 40 times"), 20);
				Assert.True(Ui.Get<MenuItem>(form, "menuConnect").Enabled);
			}
			// A device path that does not exist must fail the connect and re-enable the Connect
			// menu.
			Connect(form, "/tmp/no-such-port", "RTU", 502, 200);
			Ui.Wait(() => Ui.Get<MenuItem>(form, "menuConnect").Enabled);
			form.Close();
		}
	}
}
