using System;
using System.Windows.Forms;

namespace nxc4ev3_gui
{
	/// <summary>
	/// Starts the program with its main window.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
