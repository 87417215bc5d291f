using System.IO;

namespace nxc4ev3_gui
{
	/// <summary>
	/// The command line of each tool step. Remote paths are relative to the brick's sys folder,
	/// and each program lives in ../prjs/NAME/, NAME being the NXC file's name.
	/// </summary>
	public static class Flags
	{
		public static string NXC2CCFlags(string nxcFile, string resDir, string outDir)
		{
			return quoted(nxcFile, resDir, Files.OutFileC(nxcFile, outDir), Files.OutFileDL(nxcFile, outDir));
		}
		public static string GCCFlags(string nxcFile, string resDir, string outDir)
		{
			return "-Os -o " + quoted(Files.OutFileELF(nxcFile, outDir), Files.OutFileC(nxcFile, outDir));
		}
		public static string DuderFlagsRbf(string nxcFile, string resDir, string outDir)
		{
			return "mkrbf " + quoted(remoteFile(nxcFile, ".elf"), Files.OutFileRBF(nxcFile, outDir));
		}
		public static string DuderFlagsMkdir(string nxcFile, string resDir, string outDir)
		{
			return "mkdir " + quoted(remoteDir(nxcFile));
		}
		public static string DuderFlagsElfUp(string nxcFile, string resDir, string outDir)
		{
			return "up " + quoted(Files.OutFileELF(nxcFile, outDir), remoteFile(nxcFile, ".elf"));
		}
		public static string DuderFlagsRbfUp(string nxcFile, string resDir, string outDir)
		{
			return "up " + quoted(Files.OutFileRBF(nxcFile, outDir), remoteFile(nxcFile, ".rbf"));
		}
		/// <summary>
		/// Sends one file of the download list into the program's folder under its own name.
		/// </summary>
		public static string DuderFlagsUp(string nxcFile, string localFile)
		{
			return "up " + quoted(localFile, remoteDir(nxcFile) + Path.GetFileName(localFile));
		}

		private static string remoteDir(string nxcFile)
		{
			return "../prjs/" + Path.GetFileNameWithoutExtension(nxcFile) + "/";
		}
		private static string remoteFile(string nxcFile, string extension)
		{
			return remoteDir(nxcFile) + Path.GetFileNameWithoutExtension(nxcFile) + extension;
		}
		/// <summary>
		/// Puts each path in double quotes, so paths with spaces stay one argument.
		/// </summary>
		private static string quoted(params string[] paths)
		{
			return "\"" + string.Join("\" \"", paths) + "\"";
		}
	}
}
