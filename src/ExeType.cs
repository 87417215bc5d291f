namespace nxc4ev3_gui
{
	/// <summary>
	/// Names each tool step that MainForm runs.
	/// </summary>
	public enum ExeType
	{
		nxc2cc,
		gcc,
		ev3duder_mkrbf,
		ev3duder_mkdir,
		ev3duder_up_elf,
		ev3duder_up_rbf
	}
}
