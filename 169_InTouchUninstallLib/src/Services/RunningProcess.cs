/*
 * Immutable snapshot of one process from WMI: its name, id, parent id and executable path.
 */
namespace InTouch.Uninstall.Lib.Services
{
	internal class RunningProcess
	{
		public RunningProcess(string name, int pid, int parentPid, string path)
		{
			Name = name;
			Pid = pid;
			ParentPid = parentPid;
			Path = path;
		}

		public string Name { get; }

		public int Pid { get; }

		public int ParentPid { get; }

		public string Path { get; }
	}
}
