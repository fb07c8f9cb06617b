using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Modbus.Device;

namespace DataList
{
	/// <summary>
	/// One tab's list of polled points: its definition, its rows and the master that polls them.
	/// </summary>
	public class ShowList
	{
		public TextBox txtSetting;
		public TextBox txtErrorMsg;
		public ListView lvData;

		public byte SlaveID;
		public short FCCode;
		public ushort StartAddress;
		public ushort DataLength;
		public short DisplayFormatType;
		public bool IsBase1;
		public bool IsClearAllDes;
		public List<string> Description = new List<string>();
		public IModbusMaster Master;

		private int errorCount = 0;

		/// <summary>
		/// Rebuilds the rows: address in hex (base 0), address in base 1, value, description.
		/// </summary>
		public void ReloadList()
		{
			if(IsClearAllDes)
			{
				Description.Clear();
				IsClearAllDes = false;
			}
			txtSetting.Text = "ID = " + SlaveID + ", FC = " + FCCode + ", Address = " + (StartAddress + (IsBase1 ? 1 : 0))
				+ (IsBase1 ? " (Base 1)" : "") + ", Length = " + DataLength;
			lvData.BeginUpdate();
			lvData.Items.Clear();
			for(int i = 0; i < DataLength; i++)
			{
				ListViewItem item = new ListViewItem(((ushort)(StartAddress + i)).ToString("X4"));
				item.SubItems.Add((StartAddress + i + 1).ToString());
				item.SubItems.Add("");
				item.SubItems.Add(i < Description.Count ? Description[i] : "");
				lvData.Items.Add(item);
			}
			lvData.EndUpdate();
		}

		/// <summary>
		/// Polls once. Returns false once the errors run past 40 in a row.
		/// </summary>
		public bool Update()
		{
			try
			{
				bool[] bits = null;
				ushort[] registers = null;
				switch(FCCode)
				{
					case 1:
						bits = Master.ReadCoils(SlaveID, StartAddress, DataLength);
						break;
					case 2:
						bits = Master.ReadInputs(SlaveID, StartAddress, DataLength);
						break;
					case 3:
						registers = Master.ReadHoldingRegisters(SlaveID, StartAddress, DataLength);
						break;
					case 4:
						registers = Master.ReadInputRegisters(SlaveID, StartAddress, DataLength);
						break;
					default:
						return true;
				}
				for(int i = 0; i < DataLength; i++)
					lvData.Items[i].SubItems[2].Text = bits != null ? (bits[i] ? "1" : "0") : FormatValue(registers, i);
				errorCount = 0;
				txtErrorMsg.Text = "";
			}
			catch(Exception e)
			{
				txtErrorMsg.Text = e.Message;
				errorCount++;
			}
			return errorCount <= 40;
		}

		/// <summary>
		/// The text of row i. The 32-bit formats show each pair of rows as one value on its first
		/// row, low word first, as SetValue writes it.
		/// </summary>
		private string FormatValue(ushort[] registers, int i)
		{
			switch(DisplayFormatType)
			{
				case 0:
					return registers[i].ToString("X4");
				case 1:
					return ((short)registers[i]).ToString();
				case 2:
					return registers[i].ToString();
			}
			if(i % 2 == 1 || i + 1 >= registers.Length)
				return "";
			Array value = DisplayFormatType == 3 ? new int[1] : DisplayFormatType == 4 ? (Array)new uint[1] : new float[1];
			Buffer.BlockCopy(registers, i * 2, value, 0, 4);
			return value.GetValue(0).ToString();
		}
	}
}
