using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModbusMasterToolCE.Tests
{
	/// <summary>
	/// Drives the program's own main window as a user does: menu handlers run, and the dialogs
	/// they open are answered.
	/// </summary>
	static class Ui
	{
		public static string Folder = App.app.Path;

		public static frmMain Start(bool fresh = true)
		{
			if(fresh)
			{
				File.Delete(Folder + "config.xml");
				File.Delete(Folder + @"Configuration File\UserDefined\MyFileWork.mmt");
			}
			frmMain form = new frmMain();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static void Click(frmMain form, string handler)
		{
			typeof(frmMain).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		public static T Get<T>(frmMain form, string field)
		{
			return (T)typeof(frmMain).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		/// <summary>
		/// The next window of type T (and class name typeName, where given) that opens is filled and
		/// closed with the given result.
		/// </summary>
		public static void Answer<T>(Action<T> fill, DialogResult result = DialogResult.OK, string typeName = null) where T : Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && !(f is frmMain) && (typeName == null || f.GetType().Name == typeName));
				if(form == null)
					return;
				timer.Stop();
				fill(form);
				if(result != DialogResult.None)
					form.DialogResult = result;
			};
			timer.Start();
		}

		/// <summary>
		/// Answers the file dialog by typing the name and pressing its Save button.
		/// </summary>
		public static void AnswerFileDialog(string fileName)
		{
			Answer<Form>(dialog =>
			{
				Label label = dialog.Controls.OfType<Label>().First(l => l.Text == "File name:");
				dialog.Controls.OfType<ComboBox>().First(c => Math.Abs(c.Top - label.Top) < 10).Text = fileName;
				dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
			}, DialogResult.None, "DialogForm");
		}

		/// <summary>
		/// The next message box is closed; its text lands in MessageText.
		/// </summary>
		public static string MessageText;
		public static void AnswerMessageBox()
		{
			MessageText = null;
			Answer<Form>(box => MessageText = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box),
				DialogResult.OK, "MessageBoxForm");
		}

		public static ListView List(frmMain form, int tab)
		{
			return Get<System.Collections.Generic.List<ListView>>(form, "listData")[tab];
		}

		public static void Wait(Func<bool> done, int seconds = 10)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while(!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(done());
		}
	}

	/// <summary>
	/// The device stand-in (stubs/slave.py) on a free TCP port, or on a pty pair for serial.
	/// </summary>
	class Slave : IDisposable
	{
		public static string Stubs = FindStubs();
		public int Port;
		private Process socat;
		private Process slave;

		public Slave()
		{
			// A free port above 32767, which a 16-bit read of the saved port would not take.
			for(Port = 40020; ; Port++)
			{
				try
				{
					TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, Port);
					listener.Start();
					listener.Stop();
					break;
				}
				catch(SocketException)
				{
				}
			}
			slave = Run("/usr/bin/python3", Stubs + "slave.py " + Port);
			Ui.Wait(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch(SocketException) { return false; } });
		}

		/// <summary>
		/// Serial: the slave on /tmp/ttyMB0, the program on /tmp/ttyMB1.
		/// </summary>
		public Slave(string mode)
		{
			socat = Run("socat", "pty,raw,echo=0,link=/tmp/ttyMB0 pty,raw,echo=0,link=/tmp/ttyMB1");
			Ui.Wait(() => File.Exists("/tmp/ttyMB0"));
			slave = Run("/usr/bin/python3", Stubs + "slave.py " + mode + " /tmp/ttyMB0");
			Thread.Sleep(1500);
		}

		private static Process Run(string file, string arguments)
		{
			return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
		}

		private static string FindStubs()
		{
			string folder = Ui.Folder;
			while(!File.Exists(Path.Combine(folder, "stubs/slave.py")))
				folder = Path.GetDirectoryName(folder.TrimEnd('/'));
			return Path.Combine(folder, "stubs/");
		}

		public void Stop()
		{
			slave.Kill();
			slave.WaitForExit();
		}

		public void Dispose()
		{
			if(!slave.HasExited)
				Stop();
			if(socat != null)
			{
				socat.Kill();
				socat.WaitForExit();
			}
		}
	}
}
