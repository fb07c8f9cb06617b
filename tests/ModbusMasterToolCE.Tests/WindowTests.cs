/*
 * Tests for the main window's project handling without a device, covering the default tab, new,
 * save, save-as and open, and restoring tabs after a restart. They also cover redefining a tab's
 * addresses, removing tabs and the About and error-code windows. Ui.Start() deletes the saved
 * config and default project first, so each test begins from the default project. Ui.Start(false)
 * keeps those files to check what a restart reloads.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ConfigForms;
using FileWork;
using Xunit;

namespace ModbusMasterToolCE.Tests
{
	public class WindowTests
	{
		[Fact]
		public void StartShowsTheDefaultProjectAsTabMaster0()
		{
			frmMain form = Ui.Start();
			// The title carries the assembly version first and the current project file last.
			Assert.StartsWith("Modbus Master Tool V" + App.AppInfo.AssemblyVersion, form.Text);
			Assert.EndsWith("MyFileWork.mmt", form.Text);
			ListView list = Ui.List(form, 0);
			Assert.Equal("Master0", ((TabPage)list.Parent).Text);
			Assert.Equal(10, list.Items.Count);
			// Columns are hex address, decimal address, value and description; row 9 shows "0009"
			// and "10", so the decimal column is one higher than the hex one.
			Assert.Equal(new[] { "0009", "10", "", "" }, new[] { 0, 1, 2, 3 }.Select(i => list.Items[9].SubItems[i].Text));
			Ui.Click(form, "menuExit_Click");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void SavedTabsAndDescriptionsComeBackAfterARestart()
		{
			frmMain form = Ui.Start();
			Ui.Click(form, "menuNewTab_Click");
			Ui.List(form, 1).Items[2].Selected = true;
			// The dialog answer is armed before the click that opens it, as in every test here.
			Ui.Answer<frmDescription>(f => f.Description = "pump");
			Ui.Click(form, "menuSetDescription_Click");
			Ui.List(form, 1).Items[3].Selected = true;
			// An empty description is set on row 3 and must still be empty after reload.
			Ui.Answer<frmDescription>(f => f.Description = "");
			Ui.Click(form, "menuSetDescription_Click");
			Ui.Click(form, "menuSaveFile_Click");
			form.Close();

			// false keeps config.xml and the saved project, so the two tabs and the description
			// must come from disk.
			form = Ui.Start(false);
			Assert.Equal(2, Ui.Get<TabControl>(form, "tabContainer").TabPages.Count);
			Assert.Equal("pump", Ui.List(form, 1).Items[2].SubItems[3].Text);
			Assert.Equal("", Ui.List(form, 1).Items[3].SubItems[3].Text);
			form.Close();
		}

		[Fact]
		public void NewFileAddsTheExtensionAndIsRememberedAsCurrent()
		{
			// The name has no extension; the new file must get ".mmt" added in the title and
			// config.
			string file = Path.Combine(Path.GetTempPath(), "new_project");
			File.Delete(file + ".mmt");
			frmMain form = Ui.Start();
			Ui.Click(form, "menuNewTab_Click");
			Ui.AnswerFileDialog(file);
			Ui.Click(form, "menuNewFile_Click");
			// A new file starts over with one tab, dropping the tab added above.
			Assert.Equal(1, Ui.Get<TabControl>(form, "tabContainer").TabPages.Count);
			Assert.EndsWith(file + ".mmt", form.Text);
			AppConfig config = new AppConfig();
			config.ProjectFilePath = Ui.Folder + "config.xml";
			Assert.Equal(file + ".mmt", config.GetSetting("CurrentFileWork"));
			form.Close();
		}

		[Fact]
		public void SaveAsWritesEveryTabAndOpenLoadsItWithTheChosenSlaveID()
		{
			string file = Path.Combine(Path.GetTempPath(), "saved_as.mmt");
			File.Delete(file);
			frmMain form = Ui.Start();
			Ui.Click(form, "menuNewTab_Click");
			Ui.Click(form, "menuNewTab_Click");
			Ui.AnswerFileDialog(file);
			Ui.Click(form, "menuSaveAsFile_Click");
			form.Close();

			form = Ui.Start();
			// The Slave ID chosen in the open dialog must be written to the file for Window2 and
			// shown in the third tab's setting text.
			Ui.Answer<frmOpenFile>(f => { f.currentFilePath = file; f.slave_ID = 7; });
			Ui.Click(form, "menuOpenFile_Click");
			Assert.Equal(3, Ui.Get<TabControl>(form, "tabContainer").TabPages.Count);
			Project project = new Project();
			project.ProjectFilePath = file;
			Assert.Equal("7", project.GetListSetting("Window2", "SlaveID"));
			Assert.StartsWith("ID = 7,", Ui.Get<System.Collections.Generic.List<DataList.ShowList>>(form, "listShowList")[2].txtSetting.Text);

			// Opening a path that does not exist must produce the "No file was found." message
			// box.
			Ui.Answer<frmOpenFile>(f => f.currentFilePath = file + ".missing");
			Ui.AnswerMessageBox();
			Ui.Click(form, "menuOpenFile_Click");
			Assert.Equal("No file was found.", Ui.MessageText);
			form.Close();
		}
	
		[Fact]
		public void DefinitionRebuildsTheTabFromABase1Address()
		{
			frmMain form = Ui.Start();
			Ui.List(form, 0).Items[0].Selected = true;
			Ui.Answer<frmDescription>(f => f.Description = "old");
			Ui.Click(form, "menuSetDescription_Click");
			// With IsBase1 and start 101, the stored start address is 100, and row 0 shows 0x64
			// (100) and 101. IsClearAllDes must also drop the "old" description.
			Ui.Answer<frmDefinition>(f => { f.FC = 3; f.IsBase1 = true; f.StartAddress = 101; f.DataLength = 4; f.IsClearAllDes = true; });
			Ui.Click(form, "menuDefinition_Click");
			DataList.ShowList list = Ui.Get<System.Collections.Generic.List<DataList.ShowList>>(form, "listShowList")[0];
			Assert.Equal(100, list.StartAddress);
			Assert.Equal(new[] { "0064", "101", "", "" }, new[] { 0, 1, 2, 3 }.Select(i => list.lvData.Items[0].SubItems[i].Text));
			Assert.Equal(4, list.lvData.Items.Count);

			// DataLength 9 is filled but the dialog is cancelled, so the list must keep its 4
			// rows.
			Ui.Answer<frmDefinition>(f => f.DataLength = 9, DialogResult.Cancel);
			Ui.Click(form, "menuDefinition_Click");
			Assert.Equal(4, list.lvData.Items.Count);
			form.Close();
		}

		[Fact]
		public void RemoveTabDropsTheSelectedTab()
		{
			frmMain form = Ui.Start();
			Ui.Click(form, "menuNewTab_Click");
			// The test expects the tab added just before to be the one removed, leaving only
			// Master0 and one ListView.
			Ui.Click(form, "menuRemoveTab_Click");
			Assert.Equal("Master0", Ui.Get<TabControl>(form, "tabContainer").TabPages.Cast<TabPage>().Single().Text);
			Assert.Single(Ui.Get<System.Collections.Generic.List<ListView>>(form, "listData"));
			form.Close();
		}

		[Fact]
		public void AboutAndErrorCodesOpen()
		{
			frmMain form = Ui.Start();
			bool shown = false;
			Ui.Answer<frmAbout>(f => shown = true);
			Ui.Click(form, "menuAboutTool_Click");
			Assert.True(shown);
			// This handler returns while the error-code window is still open, so the test finds it
			// and closes it itself.
			Ui.Click(form, "menuMBErrorCode_Click");
			Form codes = Application.OpenForms.OfType<frmMBErrorCode>().Single();
			Assert.Contains("Illegal Data Address", codes.Controls.OfType<ListView>().Single().Items[1].SubItems[1].Text);
			codes.Close();
			form.Close();
		}
	}
}
