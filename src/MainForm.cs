/*
 * Windows Forms front end that takes an NXC source file and a resource directory and runs external
 * tools on them one after another on a background thread, sending their output to a text box
 * through ProcessRunner. A static table maps each ExeType step to its executable, an argument
 * builder and a display label. Compile runs two steps; Upload runs four fixed steps, then one
 * upload for each line of a list file. Only one worker thread runs at a time, and the paths are
 * read again from the text boxes on every use.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace nxc4ev3_gui
{
	public class MainForm: Form
	{
		/// <summary>
		/// Text placed in the output box by the constructor; it ends with a newline so later output
		/// starts on a fresh line.
		/// </summary>
		public static readonly string LogHead = "Command output will be shown here." + Environment.NewLine;

		/// <summary>
		/// The single worker thread; it is null until the first action, and branchThread checks it
		/// to refuse overlapping runs.
		/// </summary>
		private Thread execThread;
		private ProcessRunner run;
		/// <summary>
		/// Filled once by the static constructor; invoke indexes it directly, so an ExeType with no
		/// entry here throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ExeType, ExeInfo> calls;

		public MainForm()
		{
			InitializeComponent();
			// This must follow InitializeComponent, because outputbox does not exist before that
			// call.
			run = new ProcessRunner(outputbox);
			outputbox.Text = LogHead;
		}

		static MainForm()
		{
			calls = new Dictionary<ExeType, ExeInfo>();
			// Each entry pairs an executable path, a delegate over a Flags method that builds its
			// arguments, and a label; the four EV3DUDER entries share one executable and differ
			// only in their argument builder.
			calls.Add(ExeType.nxc2cc, new ExeInfo(Files.NXC2CC, new GetArguments(Flags.NXC2CCFlags), "NXC2CC"));
			calls.Add(ExeType.gcc, new ExeInfo(Files.GCC, new GetArguments(Flags.GCCFlags), "GCC"));
			calls.Add(ExeType.ev3duder_mkrbf, new ExeInfo(Files.EV3DUDER, new GetArguments(Flags.DuderFlagsRbf), "EV3DUDER mkrbf"));
			calls.Add(ExeType.ev3duder_mkdir, new ExeInfo(Files.EV3DUDER, new GetArguments(Flags.DuderFlagsMkdir), "EV3DUDER mkdir"));
			calls.Add(ExeType.ev3duder_up_elf, new ExeInfo(Files.EV3DUDER, new GetArguments(Flags.DuderFlagsElfUp), "EV3DUDER upload ELF"));
			calls.Add(ExeType.ev3duder_up_rbf, new ExeInfo(Files.EV3DUDER, new GetArguments(Flags.DuderFlagsRbfUp), "EV3DUDER upload RBF"));
		}

#region events
		private void nxcfilebutton_Click(object sender, EventArgs e)
		{
			DialogResult res = nxcfiledialog.ShowDialog(this);
			if (res == DialogResult.OK) {
				string file = nxcfiledialog.FileName;
				nxcfilebox.Text = file;
				// The resource directory is filled with the source file's folder only while it is
				// empty, so a folder the user picked earlier is kept; the folder dialog is set to
				// the same path so it opens there.
				if (resdirbox.Text.Length == 0) {
					string dir = Directory.GetParent(file).FullName;
					resdirbox.Text = dir;
					resdirdialog.SelectedPath = dir;
				}
			}
		}
		private void resdirbutton_Click(object sender, EventArgs e)
		{
			DialogResult res = resdirdialog.ShowDialog(this);
			if (res == DialogResult.OK) {
				resdirbox.Text = resdirdialog.SelectedPath;
			}
		}

		private void compilebutton_Click(object sender, EventArgs e)
		{
			// Validation runs on the UI thread before any worker starts, so a bad path only logs
			// an error.
			if (!canStart()) return;
			branchThread(build);
		}
		private void uploadbutton_Click(object sender, EventArgs e)
		{
			if (!canStart()) return;
			branchThread(upload);
		}
#endregion
		/// <summary>
		/// An empty text box fails here too, because File.Exists and Directory.Exists return false
		/// for an empty string; this also keeps OutDir from being asked for the parent of an empty
		/// path.
		/// </summary>
		private bool canStart()
		{
			if (! File.Exists(NXCFile)) {
				run.Append("Error: NXC file not found.");
				return false;
			}
			if (! Directory.Exists(ResDir)) {
				run.Append("Error: resource directory not found.");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Outputs go next to the source file; for a source file "proj\robot.nxc" this is the full
		/// path of "proj".
		/// </summary>
		private string OutDir { get {
				return Directory.GetParent (NXCFile).FullName;
			} }

		private string NXCFile { get { return nxcfilebox.Text; } }
		private string ResDir { get { return resdirbox.Text; } }

		/// <summary>
		/// If a run is still alive, the new request is dropped with a message rather than queued; a
		/// finished thread is replaced by a new one.
		/// </summary>
		private void branchThread(ThreadStart func)
		{
			if (execThread == null || !execThread.IsAlive) {
				execThread = new Thread(func);
				execThread.Start();
			} else {
				run.Append ("Cannot start: another operation is running.");
			}
		}

		private void build()
		{
			// The output is cleared first, so each Compile shows only its own log.
			run.Clean();
			// The sequence stops at the first failing step, so gcc never runs when the NXC to C
			// step fails.
			if (! invoke(ExeType.nxc2cc)) return;
			run.Append ("[info] C output can be found here: " + Files.OutFileC(NXCFile, OutDir));
			run.Append ("");
			if (! invoke(ExeType.gcc)) return;
			run.Append ("[info] ELF binary can be found here: " + Files.OutFileELF(NXCFile, OutDir));
			run.Append ("");
		}
		private void upload()
		{
			// The output is cleared first, so each Upload shows only its own log.
			run.Clean();
			if (! invoke(ExeType.ev3duder_mkrbf)) return;
			run.Append ("[info] RBF wrapper can be found here: " + Files.OutFileRBF(NXCFile, OutDir));
			run.Append ("");
			// A mkdir failure is reported but not fatal, and the upload goes on either way.
			if (! invoke(ExeType.ev3duder_mkdir)) {
				run.Append("[status] --- MKDIR failed - Previous program found. This failure is harmless. ---");
			} else {
				run.Append("[status] --- MKDIR succeeded - Previous program not found. ---");
			}
			// Failures from here on end the sequence, so the RBF wrapper is sent only after the
			// ELF upload succeeds, and the extra files only after both succeed.
			if (! invoke(ExeType.ev3duder_up_elf)) {
				run.Append("[status] --- Native file upload failed. ---");
				return;
			}
			run.Append("[status] --- Native file upload succeeded. ---");
			if (! invoke(ExeType.ev3duder_up_rbf)) {
				run.Append("[status] --- EV3 wrapper upload failed. ---");
				return;
			}
			run.Append("[status] --- EV3 wrapper upload succeeded. ---");
			uploadUser();
		}

		/// <summary>
		/// Reads the list file named by Files.OutFileDL and uploads each listed file in its own
		/// EV3DUDER run. A failed upload is logged and the loop moves on to the next line, so a
		/// failure in one line does not stop the rest. If the list file is absent, File.OpenText
		/// throws before any line is read.
		/// </summary>
		[SuppressMessage("Gendarme.Rules.Exceptions", "ExceptionsAreHandledCorrectlyRule", Justification = "OpenText may occur at most once.")]
		private void uploadUser()
		{
			// here the exception isn't covered because ReadLine can only be the *2nd* to get an exception
			using (StreamReader file = File.OpenText(Files.OutFileDL(NXCFile, OutDir))) {
				while(! file.EndOfStream) {
					// one upload per line
					string line = file.ReadLine().Trim();
					// Trim turns lines with only whitespace into empty strings, so blank and
					// whitespace-only lines are skipped.
					if (line.Length != 0) {
						string args = Flags.DuderFlagsUp(NXCFile, line);
						// This calls the overload that takes a raw executable and argument string,
						// not the calls table, because the arguments depend on the line; for the
						// line "sound.rsf" the label is "EV3DUDER upload sound.rsf".
						if (run.CreateProcessRun(Files.EV3DUDER, args, string.Concat("EV3DUDER upload ", line))) {
							run.Append (string.Concat("[status] --- Upload of file [", line, "] succeeded. ---"));
						} else {
							run.Append (string.Concat("[status] --- Upload of file [", line, "] failed. ---"));
						}
					}
				}
			}
		}
		/// <summary>
		/// Passes the current file, resource and output paths together with the table entry, and
		/// returns the runner's success result that build and upload branch on.
		/// </summary>
		private bool invoke(ExeType type)
		{
			return run.CreateProcessRun(calls[type], NXCFile, ResDir, OutDir);
		}

		protected override void Dispose(bool disposing)
		{
			// Child components are released only on an explicit Dispose, not when disposing is
			// false.
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent ()
		{
			// Used only at the end, to load the window icon stored under "$this.Icon".
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (MainForm));
			mainTable = new TableLayoutPanel ();
			actionFlowPanel = new FlowLayoutPanel ();
			uploadbutton = new Button ();
			compilebutton = new Button ();
			outputbox = new TextBox ();
			nxclabel = new Label ();
			reslabel = new Label ();
			nxcfilebox = new TextBox ();
			resdirbox = new TextBox ();
			nxcfilebutton = new Button ();
			resdirbutton = new Button ();
			resdirdialog = new FolderBrowserDialog ();
			nxcfiledialog = new OpenFileDialog ();
			// Layout is suspended on all three containers while properties are set and resumed at
			// the end, so it is computed once.
			mainTable.SuspendLayout ();
			actionFlowPanel.SuspendLayout ();
			this.SuspendLayout ();
			// Three columns: an 80-pixel label column, a text box column that takes the rest, and
			// a 30-pixel column for the browse buttons.
			mainTable.ColumnCount = 3;
			mainTable.ColumnStyles.Add (new ColumnStyle (SizeType.Absolute, 80.0f));
			mainTable.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 100.0f));
			mainTable.ColumnStyles.Add (new ColumnStyle (SizeType.Absolute, 30.0f));
			mainTable.Controls.Add (actionFlowPanel, 0, 2);
			mainTable.Controls.Add (outputbox, 0, 3);
			mainTable.Controls.Add (nxclabel, 0, 0);
			mainTable.Controls.Add (reslabel, 0, 1);
			mainTable.Controls.Add (nxcfilebox, 1, 0);
			mainTable.Controls.Add (resdirbox, 1, 1);
			mainTable.Controls.Add (nxcfilebutton, 2, 0);
			mainTable.Controls.Add (resdirbutton, 2, 1);
			mainTable.Dock = DockStyle.Fill;
			mainTable.Location = new System.Drawing.Point (0, 0);
			mainTable.Name = "mainTable";
			// Four rows: three rows of 28 pixels for the two path rows and the button row, then
			// the output box filling the remaining height.
			mainTable.RowCount = 4;
			mainTable.RowStyles.Add (new RowStyle (SizeType.Absolute, 28.0f));
			mainTable.RowStyles.Add (new RowStyle (SizeType.Absolute, 28.0f));
			mainTable.RowStyles.Add (new RowStyle (SizeType.Absolute, 28.0f));
			mainTable.RowStyles.Add (new RowStyle (SizeType.Percent, 100.0f));
			mainTable.Size = new System.Drawing.Size (417, 295);
			mainTable.TabIndex = 1;
			// The button row and the output box span all three columns.
			mainTable.SetColumnSpan (actionFlowPanel, 3);
			actionFlowPanel.Controls.Add (uploadbutton);
			actionFlowPanel.Controls.Add (compilebutton);
			actionFlowPanel.Dock = DockStyle.Fill;
			actionFlowPanel.Location = new System.Drawing.Point (0, 56);
			actionFlowPanel.Margin = new Padding (0, 0, 0, 0);
			actionFlowPanel.Name = "actionFlowPanel";
			// With right-to-left flow, Upload, added first, sits at the right edge and Compile
			// sits to its left.
			actionFlowPanel.RightToLeft = RightToLeft.Yes;
			actionFlowPanel.Size = new System.Drawing.Size (417, 28);
			actionFlowPanel.TabIndex = 1;
			uploadbutton.Location = new System.Drawing.Point (339, 3);
			uploadbutton.Name = "uploadbutton";
			uploadbutton.Size = new System.Drawing.Size (75, 23);
			uploadbutton.TabIndex = 0;
			uploadbutton.Text = "Upload";
			uploadbutton.UseVisualStyleBackColor = true;
			uploadbutton.Click += new System.EventHandler (uploadbutton_Click);
			compilebutton.Location = new System.Drawing.Point (258, 3);
			compilebutton.Name = "compilebutton";
			compilebutton.Size = new System.Drawing.Size (75, 23);
			compilebutton.TabIndex = 1;
			compilebutton.Text = "Compile";
			compilebutton.UseVisualStyleBackColor = true;
			compilebutton.Click += new System.EventHandler (compilebutton_Click);
			mainTable.SetColumnSpan (outputbox, 3);
			outputbox.Dock = DockStyle.Fill;
			outputbox.Font = new System.Drawing.Font ("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			outputbox.Location = new System.Drawing.Point (3, 87);
			outputbox.Multiline = true;
			outputbox.Name = "outputbox";
			outputbox.ScrollBars = ScrollBars.Vertical;
			outputbox.Size = new System.Drawing.Size (411, 205);
			outputbox.TabIndex = 4;
			nxclabel.AutoSize = true;
			nxclabel.Dock = DockStyle.Fill;
			nxclabel.Location = new System.Drawing.Point (3, 0);
			nxclabel.Name = "nxclabel";
			nxclabel.Size = new System.Drawing.Size (74, 28);
			nxclabel.TabIndex = 5;
			nxclabel.Text = "NXC file:";
			nxclabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			reslabel.AutoSize = true;
			reslabel.Dock = DockStyle.Fill;
			reslabel.Location = new System.Drawing.Point (3, 28);
			reslabel.Name = "reslabel";
			reslabel.Size = new System.Drawing.Size (74, 28);
			reslabel.TabIndex = 6;
			reslabel.Text = "Resource dir:";
			reslabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			nxcfilebox.Dock = DockStyle.Fill;
			nxcfilebox.Location = new System.Drawing.Point (83, 3);
			nxcfilebox.Name = "nxcfilebox";
			nxcfilebox.Size = new System.Drawing.Size (301, 20);
			nxcfilebox.TabIndex = 7;
			resdirbox.Dock = DockStyle.Fill;
			resdirbox.Location = new System.Drawing.Point (83, 31);
			resdirbox.Name = "resdirbox";
			resdirbox.Size = new System.Drawing.Size (301, 20);
			resdirbox.TabIndex = 8;
			nxcfilebutton.Dock = DockStyle.Fill;
			nxcfilebutton.Location = new System.Drawing.Point (390, 3);
			nxcfilebutton.Name = "nxcfilebutton";
			nxcfilebutton.Size = new System.Drawing.Size (24, 22);
			nxcfilebutton.TabIndex = 9;
			nxcfilebutton.Text = "...";
			nxcfilebutton.UseVisualStyleBackColor = true;
			nxcfilebutton.Click += new System.EventHandler (nxcfilebutton_Click);
			resdirbutton.Dock = DockStyle.Fill;
			resdirbutton.Location = new System.Drawing.Point (390, 31);
			resdirbutton.Name = "resdirbutton";
			resdirbutton.Size = new System.Drawing.Size (24, 22);
			resdirbutton.TabIndex = 10;
			resdirbutton.Text = "...";
			resdirbutton.UseVisualStyleBackColor = true;
			resdirbutton.Click += new System.EventHandler (resdirbutton_Click);
			nxcfiledialog.DefaultExt = "nxc";
			nxcfiledialog.Filter = "NXC source code (*.nxc)|*.nxc|All files (*.*)|*.*";
			nxcfiledialog.Title = "Select NXC input file";
			this.AutoScaleDimensions = new System.Drawing.SizeF (6.0f, 13.0f);
			this.AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size (417, 295);
			this.Controls.Add (mainTable);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject ("$this.Icon")));
			this.Name = "MainForm";
			this.Text = "NXC4EV3";
			mainTable.ResumeLayout (false);
			mainTable.PerformLayout ();
			actionFlowPanel.ResumeLayout (false);
			this.ResumeLayout (false);
		}
		/// <summary>
		/// Container checked in Dispose; it stays null unless something assigns it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region GUI components

		private TableLayoutPanel mainTable;
		private FlowLayoutPanel actionFlowPanel;
		private Button uploadbutton;
		private Button compilebutton;
		private TextBox outputbox;
		private Label nxclabel;
		private Label reslabel;
		private TextBox nxcfilebox;
		private TextBox resdirbox;
		private Button nxcfilebutton;
		private Button resdirbutton;
		private FolderBrowserDialog resdirdialog;
		private OpenFileDialog nxcfiledialog;

		#endregion GUI components
	}
}
