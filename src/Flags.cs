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
			return string.Join(" ", quote(nxcFile), quote(resDir), quote(Files.OutFileC(nxcFile, outDir)), quote(Files.OutFileDL(nxcFile, outDir)));
		}
		public static string GCCFlags(string nxcFile, string resDir, string outDir)
		{
			return string.Concat("-Os -o ", quote(Files.OutFileELF(nxcFile, outDir)), " ", quote(Files.OutFileC(nxcFile, outDir)));
		}
		public static string DuderFlagsRbf(string nxcFile, string resDir, string outDir)
		{
			return string.Concat("mkrbf ", quote(remoteFile(nxcFile, ".elf")), " ", quote(Files.OutFileRBF(nxcFile, outDir)));
		}
		public static string DuderFlagsMkdir(string nxcFile, string resDir, string outDir)
		{
			return string.Concat("mkdir ", quote(remoteDir(nxcFile)));
		}
		public static string DuderFlagsElfUp(string nxcFile, string resDir, string outDir)
		{
			return upload(Files.OutFileELF(nxcFile, outDir), remoteFile(nxcFile, ".elf"));
		}
		public static string DuderFlagsRbfUp(string nxcFile, string resDir, string outDir)
		{
			return upload(Files.OutFileRBF(nxcFile, outDir), remoteFile(nxcFile, ".rbf"));
		}
		/// <summary>
		/// Sends one file of the download list into the program's folder under its own name.
		/// </summary>
		public static string DuderFlagsUp(string nxcFile, string localFile)
		{
			return upload(localFile, remoteDir(nxcFile) + Path.GetFileName(localFile));
		}

		private static string upload(string localFile, string remoteFile)
		{
			return string.Concat("up ", quote(localFile), " ", quote(remoteFile));
		}
		private static string remoteDir(string nxcFile)
		{
			return "../prjs/" + Path.GetFileNameWithoutExtension(nxcFile) + "/";
		}
		private static string remoteFile(string nxcFile, string extension)
		{
			return remoteDir(nxcFile) + Path.GetFileNameWithoutExtension(nxcFile) + extension;
		}
		private static string quote(string path)
		{
			return "\"" + path + "\"";
		}
	}
}
