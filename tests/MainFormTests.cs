/*
 * Drives MainForm through its text boxes and buttons, then checks the log, the generated files and
 * a brick folder. Each test gets a fresh random temp folder that holds the NXC source, the res
 * folder, the build output and the brick, and TearDown deletes it. The click helper sets both
 * boxes, presses a button and pumps events until the form's worker thread ends. Because the log is
 * only complete after that wait, every assertion on it follows a click or an explicit wait().
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace nxc4ev3_gui
{
	/// <summary>
	/// Drives MainForm as a user does: fills the boxes, clicks a button and waits for the worker.
	/// The tools come from stubs/ and the ARM gcc on PATH; the brick is a folder under the test's
	/// own temp folder.
	/// </summary>
	[TestFixture]
	public class MainFormTests
	{
		/// <summary>
		/// ProcessRunner ends each log line with Environment.NewLine, so expected text is built
		/// with the same separator.
		/// </summary>
		private static readonly string NL = Environment.NewLine;
		private string dir;
		private string res;
		private MainForm form;

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			res = Path.Combine(dir, "res");
			Directory.CreateDirectory(res);
			// The process environment is set before the form runs any tool, and the upload test
			// looks for the program under this path's prjs subfolder.
			Environment.SetEnvironmentVariable("EV3DUDER_BRICK", Path.Combine(dir, "brick"));
			form = new MainForm();
			form.Show();
		}

		[TearDown]
		public void TearDown()
		{
			form.Dispose();
			Directory.Delete(dir, true);
		}

		private T control<T>(string name) where T: Control
		{
			// Find searches nested controls; indexing [0] throws if the name matches nothing.
			return (T)form.Controls.Find(name, true)[0];
		}
		private string Log { get { return control<TextBox>("outputbox").Text; } }

		/// <summary>
		/// The source sits directly in dir, and the tests expect the .c, .elf and .dl files beside
		/// it.
		/// </summary>
		private string nxc(string name, string source)
		{
			string file = Path.Combine(dir, name + ".nxc");
			File.WriteAllText(file, source);
			return file;
		}
		private void click(string button, string nxcFile, string resDir)
		{
			control<TextBox>("nxcfilebox").Text = nxcFile;
			control<TextBox>("resdirbox").Text = resDir;
			control<Button>(button).PerformClick();
			wait();
		}
		private void wait()
		{
			// The worker writes the log through Invoke, so events are pumped until it ends.
			Thread worker = (Thread)typeof(MainForm).GetField("execThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			// The field is read once; a click that starts no worker leaves either null or an
			// earlier, finished thread, so the loop ends at once.
			while (worker != null && worker.IsAlive) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
		/// <summary>
		/// Compiles prog.nxc, which downloads res/beep.rsf.
		/// </summary>
		private string compiled()
		{
			File.WriteAllText(Path.Combine(res, "beep.rsf"), "sound");
			string file = nxc("prog", "#download \"beep.rsf\"\ntask main()\n{\n}\n");
			click("compilebutton", file, res);
			return file;
		}

		[Test]
		public void MissingFileOrFolderIsRefused()
		{
			click("compilebutton", Path.Combine(dir, "none.nxc"), res);
			// Exact equality shows the log was reset to its head and no tool line was written.
			Assert.AreEqual(MainForm.LogHead + "Error: NXC file not found." + NL, Log);
			click("uploadbutton", nxc("prog", "task main()\n{\n}\n"), Path.Combine(dir, "none"));
			Assert.AreEqual(MainForm.LogHead + "Error: NXC file not found." + NL + "Error: resource directory not found." + NL, Log);
		}

		[Test]
		public void CompileMakesArmElfAndStopsAtFirstFailure()
		{
			compiled();
			byte[] elf = File.ReadAllBytes(Path.Combine(dir, "prog.elf"));
			Assert.AreEqual(new byte[] { 0x7f, (byte)'E', (byte)'L', (byte)'F' }, elf.Take(4).ToArray());
			// Bytes 18 and 19 of the ELF header hold e_machine, read little-endian.
			Assert.AreEqual(40, BitConverter.ToUInt16(elf, 18), "e_machine is ARM");
			StringAssert.Contains("int main(void)", File.ReadAllText(Path.Combine(dir, "prog.c")));
			// The download list holds the full path of each resource found in the resource folder.
			Assert.AreEqual(new[] { Path.Combine(res, "beep.rsf") }, File.ReadAllLines(Path.Combine(dir, "prog.dl")));
			StringAssert.Contains("[info] C output can be found here: " + Path.Combine(dir, "prog.c") + NL, Log);
			StringAssert.Contains("[info] ELF binary can be found here: " + Path.Combine(dir, "prog.elf") + NL, Log);

			// nxc2cc still writes C here, but gcc rejects it, so the run stops before the ELF line
			// and leaves no broken.elf.
			click("compilebutton", nxc("broken", "task main()\n{\n\tnot C;\n}\n"), res);
			StringAssert.Contains("[info] C output can be found here: ", Log);
			StringAssert.DoesNotContain("[info] ELF", Log);
			Assert.IsFalse(File.Exists(Path.Combine(dir, "broken.elf")));

			// The worker's first step, clearing the log, waits for the events that wait() pumps.
			control<Button>("compilebutton").PerformClick();
			// The first worker is still alive, so this second click is refused and only adds the
			// refusal line.
			control<Button>("compilebutton").PerformClick();
			StringAssert.EndsWith("Cannot start: another operation is running." + NL, Log);
			wait();
		}

		[Test]
		public void UploadSendsProgramAndResourcesToTheBrick()
		{
			string file = compiled();
			string beep = Path.Combine(res, "beep.rsf");
			string prj = Path.Combine(Path.Combine(dir, "brick"), "prjs");
			click("uploadbutton", file, res);
			StringAssert.Contains("MKDIR succeeded", Log);
			StringAssert.EndsWith("[status] --- Upload of file [" + beep + "] succeeded. ---" + NL, Log);
			CollectionAssert.AreEquivalent(new[] { "beep.rsf", "prog.elf", "prog.rbf" }, Directory.GetFiles(Path.Combine(prj, "prog")).Select(Path.GetFileName));
			FileAssert.AreEqual(Path.Combine(dir, "prog.elf"), Path.Combine(Path.Combine(prj, "prog"), "prog.elf"));

			click("uploadbutton", file, res);
			// The program folder already exists from the first upload, and the failed MKDIR does
			// not stop the later uploads.
			StringAssert.Contains("[status] --- MKDIR failed - Previous program found. This failure is harmless. ---", Log);
			StringAssert.EndsWith("[status] --- Upload of file [" + beep + "] succeeded. ---" + NL, Log);

			// other.nxc was never compiled, so there is no local ELF; the upload fails at the
			// native file and the remote folder stays empty.
			click("uploadbutton", nxc("other", "task main()\n{\n}\n"), res);
			StringAssert.EndsWith("[status] --- Native file upload failed. ---" + NL, Log);
			CollectionAssert.IsEmpty(Directory.GetFiles(Path.Combine(prj, "other")));
		}
	}
}
