/*
 * Contract for collecting a new project's name, description and location, picking a directory name
 * and creating the project.
 */
namespace DataModel
{
    public interface IProjectService
    {
        string Name { get; set; }
        string FullPath { get; }
        string DirectoryString { get; }
        string Description { get; set; }
        bool CreateProject();
        void PickDirectoryName();
    }
}
