namespace nxc4ev3_gui
{
	/// <summary>
	/// Builds a tool's argument string from the NXC file, the resource folder and the output folder.
	/// </summary>
	public delegate string GetArguments(string nxcFile, string resDir, string outDir);
}
