using System.IO;

namespace nxc4ev3_gui
{
	/// <summary>
	/// The tools' executables, found on PATH, and the generated files, which are named after the
	/// NXC file and land in the output folder.
	/// </summary>
	public static class Files
	{
		public const string NXC2CC = "nxc2cc";
		public const string GCC = "arm-linux-gnueabi-gcc";
		public const string EV3DUDER = "ev3duder";

		public static string OutFileC(string nxcFile, string outDir) { return outFile(nxcFile, outDir, ".c"); }
		public static string OutFileELF(string nxcFile, string outDir) { return outFile(nxcFile, outDir, ".elf"); }
		public static string OutFileRBF(string nxcFile, string outDir) { return outFile(nxcFile, outDir, ".rbf"); }
		/// <summary>
		/// The download list: the resource files to upload beside the program, one a line.
		/// </summary>
		public static string OutFileDL(string nxcFile, string outDir) { return outFile(nxcFile, outDir, ".dl"); }

		private static string outFile(string nxcFile, string outDir, string extension)
		{
			return Path.Combine(outDir, Path.GetFileNameWithoutExtension(nxcFile) + extension);
		}
	}
}
