/*
 * Runs frmMain as the main window; Main returns once that window closes.
 */
using System;
using System.Windows.Forms;

namespace ModbusMasterToolCE
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new frmMain());
		}
	}
}
