using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace nxc4ev3_gui
{
	/// <summary>
	/// Runs one tool at a time and writes what happens to the output box. It may be called from the
	/// worker thread, so the box is written through its Invoke.
	/// </summary>
	public class ProcessRunner
	{
		private readonly TextBox box;

		public ProcessRunner(TextBox box)
		{
			this.box = box;
		}

		public void Append(string line)
		{
			if (box.InvokeRequired) {
				box.Invoke(new Action<string>(Append), line);
			} else {
				box.AppendText(line + Environment.NewLine);
			}
		}
		/// <summary>
		/// Clears the log of an earlier run back to its head line.
		/// </summary>
		public void Clean()
		{
			if (box.InvokeRequired) {
				box.Invoke(new MethodInvoker(Clean));
			} else {
				box.Text = MainForm.LogHead;
			}
		}

		public bool CreateProcessRun(ExeInfo info, string nxcFile, string resDir, string outDir)
		{
			return CreateProcessRun(info.Executable, info.Arguments(nxcFile, resDir, outDir), info.Label);
		}
		/// <summary>
		/// Runs the tool and waits for it, logging its command line, output, error lines and exit
		/// code. It returns true when the tool exits with 0; a tool that cannot start is logged and
		/// counts as failed.
		/// </summary>
		public bool CreateProcessRun(string exe, string args, string label)
		{
			Append(string.Concat("[", label, "] ", exe, " ", args));
			using (Process process = new Process()) {
				process.StartInfo = new ProcessStartInfo(exe, args);
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.OutputDataReceived += logLine;
				process.ErrorDataReceived += logLine;
				try {
					process.Start();
				} catch (Win32Exception e) {
					Append(string.Concat("[", label, "] cannot start ", exe, ": ", e.Message));
					return false;
				}
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				process.WaitForExit();
				Append(string.Concat("[", label, "] exit code ", process.ExitCode));
				return process.ExitCode == 0;
			}
		}

		private void logLine(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null) Append(e.Data);
		}
	}
}
