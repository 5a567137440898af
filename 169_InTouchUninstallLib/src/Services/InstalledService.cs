/*
 * Immutable pair of a Windows service name and its registered path.
 */
namespace InTouch.Uninstall.Lib.Services
{
	internal class InstalledService
	{
		public InstalledService(string name, string path)
		{
			Name = name;
			Path = path;
		}

		public string Name { get; }

		public string Path { get; }
	}
}
