namespace nxc4ev3_gui
{
	/// <summary>
	/// One tool step: the executable, the builder of its arguments and the label it is logged under.
	/// </summary>
	public class ExeInfo
	{
		public readonly string Executable;
		public readonly GetArguments Arguments;
		public readonly string Label;

		public ExeInfo(string executable, GetArguments arguments, string label)
		{
			Executable = executable;
			Arguments = arguments;
			Label = label;
		}
	}
}
